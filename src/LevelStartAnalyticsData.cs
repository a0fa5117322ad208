/*
 * Holds the values reported when a level starts. Its booster sum and challenge check follow the
 * same rules as the end-of-level data.
 */
using System.Collections.Generic;
using System.Linq;
using Match3Engine;

public class LevelStartAnalyticsData
{
	public int levelVersion;
	public string challengeId;
	public int challengeResets;
	public Dictionary<BoosterType, int> boostUsage;
	public LevelSequenceMod sequenceMode;

	public int BoostUsageBeforeLevel()
	{
		return boostUsage.Where(x => x.Key == BoosterType.DoubleIcecream ||
			x.Key == BoosterType.Lollipop ||
			x.Key == BoosterType.TripleAndDouble ||
			x.Key == BoosterType.IcecreamBox).Sum(x => x.Value);
	}

	public bool IsChallengeLevel()
	{
		return sequenceMode == LevelSequenceMod.DailyChallangeMode && !string.IsNullOrEmpty(challengeId);
	}
}
