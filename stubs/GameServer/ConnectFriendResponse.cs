// Headless stand-in for the game server client's answer to the invite requests.
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Network.DTOs
{
	public class ConnectFriendResponse
	{
		public class FriendInfo
		{
			/// <summary>The friend's player id on the server.</summary>
			public int id;

			/// <summary>The friend's Facebook id; null when the friend did not sign in with Facebook.</summary>
			public string fbid;

			public override string ToString() => fbid == null ? id.ToString() : id + " (fb " + fbid + ")";
		}

		/// <summary>The player's friends on the server.</summary>
		public List<FriendInfo> friends = new List<FriendInfo>();

		/// <summary>Player ids the request is about: the friends just connected, the friends whose friendies are not taken yet,
		/// or, answering a friendies request, the ids that were not accepted.</summary>
		public List<int> newIds = new List<int>();

		public override string ToString() => "friends: [" + string.Join(", ", friends) + "], new ids: [" + string.Join(", ", newIds.Select(i => i.ToString())) + "]";
	}
}
