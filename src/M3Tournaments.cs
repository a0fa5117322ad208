using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The match-3 tournaments the game server runs (a day, a week and a month long). It holds the
/// tournaments the server has announced, none by default, and the points posted to them.
/// </summary>
public class M3Tournaments
{
	public enum M3TournamentType
	{
		Day,
		Week,
		Month
	}

	public class Tournament
	{
		public string Id;
		public M3TournamentType Type;
		/// <summary>Server time the tournament ends.</summary>
		public int EndTournamentTime;
		public int Score;

		public bool IsExpired { get { return EndTournamentTime <= GameServer.Instance.GetServerTime().value; } }
	}

	public class ScoreData
	{
		public int scoreReceived;
	}

	public List<Tournament> tournaments = new List<Tournament>();

	public Tournament GetTournamentByType(M3TournamentType type)
	{
		return tournaments.FirstOrDefault(x => x.Type == type);
	}

	/// <summary>
	/// The running tournament that ends first (any, expired too, when onlyActive is false); null when none.
	/// </summary>
	public Tournament GetFirstEndingTournament(bool onlyActive)
	{
		return tournaments.Where(x => !onlyActive || !x.IsExpired).OrderBy(x => x.EndTournamentTime).FirstOrDefault();
	}

	/// <summary>
	/// The score record of the tournament that ends first; null when no tournament runs.
	/// </summary>
	public ScoreData GetTournamnetScoreData()
	{
		var tournament = GetFirstEndingTournament(true);
		return tournament == null ? null : new ScoreData();
	}

	/// <summary>
	/// Adds the points to every running tournament.
	/// </summary>
	public void PostScore(int points, Action callback)
	{
		foreach (var tournament in tournaments.Where(x => !x.IsExpired))
		{
			tournament.Score += points;
		}
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// The tournament button: the rating window while a tournament runs.
	/// </summary>
	public void OnTournamentAction()
	{
		if (GetFirstEndingTournament(true) != null)
		{
			UIMainController.Instance.GetWindow("TournamentRating").OpenWindow();
		}
	}
}
