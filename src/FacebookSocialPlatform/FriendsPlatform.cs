// Plain stand-in for the Facebook friends platform (sign-in service, not rebuilt): nobody is signed in and there are no friends until the host says so.
using System.Collections.Generic;
using UnityEngine;

namespace FacebookSocialPlatform
{
	public class FriendsPlatform
	{
		/// <summary>The signed-in player's Facebook id; null while signed out.</summary>
		public string userId;

		/// <summary>The player's Facebook friends who play the game, as Facebook gives them once signed in.</summary>
		public readonly List<FBFriend> friends = new List<FBFriend>();

		/// <summary>The Facebook id of the friend whose invite brought the player in (from the app link); null when none.</summary>
		public string inviterId;

		public bool IsLoggedIn()
		{
			return !string.IsNullOrEmpty(userId);
		}

		/// <summary>
		/// The Facebook friends who play the game; none while signed out.
		/// </summary>
		public List<FBFriend> GetFriends()
		{
			return IsLoggedIn() ? new List<FBFriend>(friends) : new List<FBFriend>();
		}

		public string GetFBInviterId()
		{
			return inviterId;
		}

		/// <summary>
		/// Opens the platform's invite dialog for the type, shown in the log; with nobody signed in it only logs the request.
		/// </summary>
		public void TryOpenInviteFriends(InvitationType type)
		{
			Debug.Log("Invite friends (" + type + "): " + (IsLoggedIn() ? "invite dialog opened for " + userId : "not signed in to Facebook"));
		}
	}
}
