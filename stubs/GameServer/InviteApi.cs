// Headless stand-in for the game server's invite requests: it keeps in memory who invited whom and who is friends with whom,
// answers at once from that, and answers null while offline.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Network.DTOs;

namespace Assets.Scripts.Network
{
	public class InviteApi
	{
		readonly GameServer _server;
		readonly Dictionary<int, string> _facebookIds = new Dictionary<int, string>();
		readonly Dictionary<int, int> _invitedBy = new Dictionary<int, int>();
		readonly Dictionary<int, HashSet<int>> _friends = new Dictionary<int, HashSet<int>>();
		readonly Dictionary<int, HashSet<int>> _friendiesNotTaken = new Dictionary<int, HashSet<int>>();

		public InviteApi(GameServer server)
		{
			_server = server;
		}

		/// <summary>A player account the server knows, with the Facebook id it signed in with (or null).</summary>
		public void AddPlayer(int id, string facebookId) => _facebookIds[id] = facebookId;

		/// <summary>A new player account, with an id above every id the server knows, signed in without Facebook.</summary>
		public int AddNewPlayer()
		{
			int id = _facebookIds.Keys.Concat(_invitedBy.Keys).Concat(_invitedBy.Values).DefaultIfEmpty(0).Max() + 1;
			AddPlayer(id, null);
			return id;
		}

		/// <summary>The player came into the game through the inviter's link.</summary>
		public void AddInvite(int playerId, int inviterId) => _invitedBy[playerId] = inviterId;

		/// <summary>Links the player with the one who invited them, once.</summary>
		public void PostConnectRequest(Action<ConnectFriendResponse> callback)
		{
			if (!Answer(callback, out int me)) return;
			var response = new ConnectFriendResponse();
			if (_invitedBy.TryGetValue(me, out int inviter) && Link(me, inviter)) response.newIds.Add(inviter);
			callback(Fill(response, me));
		}

		/// <summary>The player's friends; newIds are the friends whose friendies the player has not taken.</summary>
		public void RequestFriendsList(Action<ConnectFriendResponse> callback)
		{
			if (!Answer(callback, out int me)) return;
			var response = new ConnectFriendResponse();
			response.newIds.AddRange(Set(_friendiesNotTaken, me).OrderBy(i => i));
			callback(Fill(response, me));
		}

		/// <summary>Links the player with the players who signed in with these Facebook ids; newIds are those just linked.</summary>
		public void PostConnectByFacebookID(List<string> facebookIds, Action<ConnectFriendResponse> callback)
		{
			if (!Answer(callback, out int me)) return;
			var response = new ConnectFriendResponse();
			foreach (var pair in _facebookIds.Where(p => p.Value != null && facebookIds.Contains(p.Value)).OrderBy(p => p.Key))
			{
				if (Link(me, pair.Key)) response.newIds.Add(pair.Key);
			}
			callback(Fill(response, me));
		}

		/// <summary>Marks the friendies of these friends as taken; newIds are the ids that had none to take.</summary>
		public void PostGetFriendiesRequest(List<int> ids, Action<ConnectFriendResponse> callback)
		{
			if (!Answer(callback, out int me)) return;
			var response = new ConnectFriendResponse();
			foreach (int id in ids)
			{
				if (!Set(_friendiesNotTaken, me).Remove(id)) response.newIds.Add(id);
			}
			callback(Fill(response, me));
		}

		/// <summary>Removes every friend link of these players.</summary>
		public void RemoveFriendsRequest(List<string> ids)
		{
			if (!_server.IsOnline()) return;
			foreach (string s in ids)
			{
				if (!int.TryParse(s, out int id)) continue;
				foreach (int friend in Set(_friends, id))
				{
					Set(_friends, friend).Remove(id);
					Set(_friendiesNotTaken, friend).Remove(id);
				}
				Set(_friends, id).Clear();
				Set(_friendiesNotTaken, id).Clear();
			}
		}

		bool Answer(Action<ConnectFriendResponse> callback, out int me)
		{
			me = 0;
			if (_server.IsOnline() && int.TryParse(_server.GetActualId, out me)) return true;
			callback(null);
			return false;
		}

		bool Link(int a, int b)
		{
			if (a == b || !Set(_friends, a).Add(b)) return false;
			Set(_friends, b).Add(a);
			Set(_friendiesNotTaken, a).Add(b);
			Set(_friendiesNotTaken, b).Add(a);
			return true;
		}

		ConnectFriendResponse Fill(ConnectFriendResponse response, int me)
		{
			response.friends = Set(_friends, me).OrderBy(i => i)
				.Select(i => new ConnectFriendResponse.FriendInfo { id = i, fbid = _facebookIds.TryGetValue(i, out var fb) ? fb : null }).ToList();
			return response;
		}

		static HashSet<int> Set(Dictionary<int, HashSet<int>> sets, int id)
		{
			if (!sets.TryGetValue(id, out var set)) sets[id] = set = new HashSet<int>();
			return set;
		}
	}
}
