using UnityEngine;

/// <summary>
/// Reports the player's achievements (levels passed, boosters used) to the platform's games service.
/// </summary>
public class Achievements : MonoSingleton<Achievements>
{
	public const string LevelAchievementPrefix = "level_";
	public const string BoosterAchievementPrefix = "use_booster_";

	public void LevelComleted(int level)
	{
		Report(LevelAchievementPrefix + level);
	}

	public void TrackUseBooster(BoosterType type)
	{
		Report(BoosterAchievementPrefix + type.ToString().ToLower());
	}

	private void Report(string achievementId)
	{
		if (Social.localUser.authenticated)
		{
			Social.ReportProgress(achievementId, 100.0, success => Debug.Log("Achievements: " + achievementId + " reported " + success));
		}
	}
}//EndOfclass
