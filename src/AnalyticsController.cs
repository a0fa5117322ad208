using Match3Engine;
using UnityEngine;

/// <summary>
/// The game's analytics events. With no analytics service present each event goes to the log.
/// </summary>
public class AnalyticsController : MonoSingleton<AnalyticsController>
{
	/// <summary>
	/// The tutorial funnel: which level and which tutorial steps the player reached.
	/// </summary>
	public class TutorialStepsTracker
	{
		public int LastLevelStarted { get; private set; }

		public void OnLevelStart(int level)
		{
			LastLevelStarted = level;
			Track("tutorial_level_start", "level", level);
		}

		public void OnCustomEvent(string name, int step)
		{
			Track("tutorial_custom", name, step);
		}
	}

	public readonly TutorialStepsTracker TutorialSteps = new TutorialStepsTracker();

	private static void Track(string eventName, params object[] values)
	{
		Debug.Log("[Analytics] " + eventName + " " + string.Join(" ", values));
	}

	public void TrackChallangePetUnlocked(string petId)
	{
		Track("pet_unlocked", petId);
	}

	public void TrackChallangeSkinUnlocked(string skinId)
	{
		Track("skin_unlocked", skinId);
	}

	public void TrackCustomizeLocation(ShopElement element, SourceParameters source, int price)
	{
		Track("customize_location", element.Id, source.sourceId, source.sourceTypeId, price);
	}

	public void TrackUsePowerUp(int level, BoosterType type, int count, bool isChallenge)
	{
		Track("use_powerup", level, type, count, isChallenge);
	}

	public void TrackUseTurnsRefill(int packageIndex, int price)
	{
		Track("turns_refill", packageIndex, price);
	}

	public void TrackUseReturnLizard(int price)
	{
		Track("return_lizard", price);
	}

	public void TrackTournamentTutorialSequence(int sequence)
	{
		Track("tournament_tutorial", sequence);
	}

	public void SendMatch3FUE(string mechanicName, int step, bool done)
	{
		Track("match3_fue", mechanicName, step, done);
	}

	public void SendMoveAfterMatch3FUE(string fueKey)
	{
		Track("match3_fue_move", fueKey);
	}

	public void TrackLevelStart(int level, LevelStartAnalyticsData data, ABLevelData abLevelData)
	{
		Track("level_start", level, data.sequenceMode, data.challengeId, data.BoostUsageBeforeLevel());
	}

	public void TrackLevelCompleted(int level, LevelEndAnalyticsData data, ABLevelData abLevelData)
	{
		Track("level_complete", level, data.sequenceMode, data.movesLeft, data.durationSeconds, data.coinsEarned);
	}

	public void TrackLevelFailed(int level, LevelEndAnalyticsData data, ABLevelData abLevelData)
	{
		Track("level_fail", level, data.sequenceMode, data.tries, data.isNearWin);
	}

	public void TrackTournamentScore(int level, LevelEndAnalyticsData data, ABLevelData abLevelData, M3Tournaments.ScoreData scoreData)
	{
		Track("tournament_score", level, scoreData.scoreReceived);
	}

}//EndOfclass
