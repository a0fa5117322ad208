/*
 * Carries the results of a finished match-3 level to the level-finish handler and its windows. The
 * constructor fixes the level number, the three bonus counts, coins, timer flag and tournament
 * points. The remaining fields start at zero and are filled in later.
 */
using UnityEngine;
using Match3Engine;

public struct LevelFinishData
{
    public readonly int levelNum;
    public readonly int bonus1count;
    public readonly int bonus2count;
    public readonly int bonus3count;
    public readonly int coins;
    public readonly int tPoints;
    public readonly bool timerLevel;

    /// <summary>
    /// Set on a received copy by the finish handler. Because this is a struct passed by value, the
    /// caller's own copy keeps zeros.
    /// </summary>
    public int oldCoins;
    public int oldStars;

    public int addKeys;

    public LevelFinishData(int pLevelNum,
                       int pBonus1Count,
                       int pBonus2Count,
                       int pBonus3Count,
                        int pCoins,
                        bool pTimerLevel,
                        int ptPoints)
    {
        levelNum = pLevelNum;
        bonus1count = pBonus1Count;
        bonus2count = pBonus2Count;
        bonus3count = pBonus3Count;
        tPoints = ptPoints;
        coins = pCoins;
        timerLevel = pTimerLevel;
        oldCoins = 0;
        oldStars = 0;

        addKeys = 0;
    }
}
