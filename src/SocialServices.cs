using UnityEngine;

/// <summary>
/// Sign-in to the platform's games service (Google Play Games, Game Center).
/// </summary>
public static class SocialServices
{
	public class Platform
	{
		public bool IsAuthenticated()
		{
			return Social.localUser.authenticated;
		}

		public void Authenticate(bool showUI)
		{
			Social.localUser.Authenticate(success => Debug.Log("SocialServices: signed in " + success));
		}
	}

	public static readonly Platform SocialServicesPlatform = new Platform();

	public const string LevelsLeaderboardId = "levels";

	/// <summary>
	/// Reports the level reached to the leaderboard once the player is signed in.
	/// </summary>
	public static void PostLevelToLeaderBoard(int level)
	{
		if (SocialServicesPlatform.IsAuthenticated())
		{
			Social.ReportScore(level, LevelsLeaderboardId, success => Debug.Log("SocialServices: level " + level + " posted " + success));
		}
	}
}//EndOfclass
