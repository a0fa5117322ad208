// The host's commands that set what the game server announces of its tournaments and which push the game was opened from.
using System;
using UnityEngine;

namespace Example
{
	public static class TournamentsAndPushes
	{
		public const string Commands = "server tournament <Day|Week|Month> <seconds left> | server pn <token> [<reward type> <amount>]";

		/// <summary>
		/// A tournament the server announces (it replaces the one of its type), or the push the game is opened from, whose reward
		/// the server then holds when one is given; false when the command is none of these.
		/// </summary>
		public static bool Command(string[] w)
		{
			if (w.Length < 3 || w[0] != "server") return false;
			UIEventType changed;
			int number = 0;
			switch (w[1])
			{
				case "tournament":
					if (w.Length < 4 || !Enum.TryParse(w[2], true, out M3Tournaments.M3TournamentType type) || !int.TryParse(w[3], out number)) return false;
					var tournaments = GameController.Instance.M3Tournaments.tournaments;
					tournaments.RemoveAll(t => t.Type == type);
					tournaments.Add(new M3Tournaments.Tournament { Id = type.ToString(), Type = type, EndTournamentTime = GameServer.Instance.GetServerTime().value + number });
					changed = UIEventType.TournamentUpdated;
					break;
				case "pn":
					if (w.Length == 4 || w.Length > 4 && !int.TryParse(w[4], out number)) return false;
					if (w.Length > 4) GameServer.Instance.AddPNReward(w[2], $"[{{\"id\":\"{w[3]}\",\"amount\":{number}}}]");
					GameController.Instance.PN.Token = w[2];
					changed = UIEventType.PNRewardUpdated;
					break;
				default:
					return false;
			}
			UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs { eventType = changed });
			Host.Frame();
			return true;
		}
	}
}
