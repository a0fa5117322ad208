/*
 * Carries the values reported when a match-3 level ends. The collector fills it field by field,
 * and the analytics code then reads it. Its helpers derive summary values from those fields:
 * booster sums split into two groups, a level type number, a challenge id given only for challenge
 * levels, and a back-office type id looked up in the analytics settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using UnityEngine;

public class LevelEndAnalyticsData
{
	public int levelVersion;
	public DateTime levelDate;
	public bool isTutorial;
	public List<CollectLevelLogic.CollectingProgressData> collectProgress;
	public bool isYogurtProgress;
	public string challengeId;
	public int challengeResets;
	public bool challengeCompleted;
	public int energyCounter;
	public int energySpeed;
	public int movesLeft;
	public int movesLeftTotal;
	public int durationSeconds;
	public int tries;
	public bool isNearWin;
	public int boostersUsed;
	public int refillCount;
	public int coinsSpent;
	public int coinsSpentConverted;
	public int coinsEarned;
	public int keysEarned;
	/// <summary>
	/// Created empty up front so the collector can add fruit entries to it directly. Keys are fruit
	/// numbers and values are summed probabilities.
	/// </summary>
	public Dictionary<int, int> ratios = new Dictionary<int, int>();

	public Dictionary<BoosterType, int> boostUsage;

	public Dictionary<BoosterType, int> boostBought;

	public int depositsCount;
	public bool newDepositor;
	public float gross;
	public bool isDepositor;
	public int rewardedVideoViews;
	public bool isTimerSession;
	public int movesSpent;
	public int addMovesSpent;
	public int movesTotal;
	public int timeSpent;
	public int addTimeSpent;
	public int timeTotal;
	public int addMovesPurchased;
	public int losingStreak;
	public int tilesCollected;
	public int bombsExploded;
	public int fruitmixesUsed;
	public string mechString;
	public LevelSequenceMod sequenceMode;
	public bool isSuccess;

    public BalanceParams balance;

    public string dailyGroupId;
    public string weeklyGroupId;
    public string monthlyGroupId;

    public bool IsChallengeLevel()
	{
		// Both conditions must hold, so an empty id in challenge mode gives false.
		return sequenceMode == LevelSequenceMod.DailyChallangeMode && !string.IsNullOrEmpty(challengeId);
	}

	public int BoostUsageBeforeLevel()
	{
		// Sums the counts of four booster types. Types absent from boostUsage add nothing, and
		// boostUsage must be set before this is called.
		return boostUsage.Where(x => x.Key == BoosterType.DoubleIcecream ||
		                             x.Key == BoosterType.Lollipop ||
		                             x.Key == BoosterType.TripleAndDouble ||
		                             x.Key == BoosterType.IcecreamBox).Sum(x => x.Value);
	}

	public int BoostUsageOnLevel()
	{
		// Counts only the two in-level booster types, with the same rules as the pre-level sum.
		return boostUsage.Where(x => x.Key == BoosterType.Broom ||
		                             x.Key == BoosterType.Swap).Sum(x => x.Value);
	}

	public bool GetBackOfficeTypeId(out int value)
	{
		var settings = ResourceManager.GetAnalyticsSettings();
		// On a miss, value holds whatever TryGetTypeId left in it, and the miss is logged both to
		// the Unity console and to the server before false is returned.
		var typeIdFound = settings.TryGetTypeId(sequenceMode, challengeId, out value);
        if(!typeIdFound)
        {
            var msg = $"ANALYTICS TYPE ID HAS NOT BEEN FOUND {sequenceMode}, {challengeId}";
            Debug.LogError(msg);
            AppUtils.LogToUnityServer(msg);
        }
        return typeIdFound;
    }

	public int GetLevelType()
	{
		// Shifts the enum's underlying value by one, so a mode whose value is 0 reports 1.
		return (int)sequenceMode + 1;
	}

	public string GetLevelTypeId()
	{
		return IsChallengeLevel() ? challengeId : null;
	}
}
