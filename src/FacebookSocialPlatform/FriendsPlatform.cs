// Plain stand-in for the Facebook friends platform (sign-in service, not rebuilt): nobody is signed in.
using UnityEngine;

namespace FacebookSocialPlatform
{
	public class FriendsPlatform
	{
		/// <summary>
		/// Opens the platform's invite dialog; with nobody signed in it only logs the request.
		/// </summary>
		public void TryOpenInviteFriends(InvitationType type)
		{
			Debug.Log("Invite friends (" + type + "): not signed in to Facebook");
		}
	}
}
