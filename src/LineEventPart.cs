/*
 * Line progress event part: each completed level of a filtered type adds one to ProgressLevels,
 * and reaching a pack's level exactly creates a pending reward that the player claims with
 * TakePendingReward. Only the level count is saved, and SetupProgres, unlike ApplyData, also
 * re-checks for a pending reward. The owning event counts as completed once the count reaches
 * levelCount with nothing left to claim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LineEventPart : EventPart
{
    public int levelCount;
    public Match3LevelType[] typesFilter;

    [SerializeField]
    LineProductPack[] _packs;
    [SerializeField]
    private string _sourceId;

    bool _isStarted;
    LineRewardsList _pendingReward;

    public int ProgressLevels { get; private set; }

    public override void OnInit()
    {
        // Pending rewards are not saved, so re-initializing drops any unclaimed one.
        _pendingReward = null;
    }

    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);

        switch (args.eventType)
        {
            case GameEventType.LevelCompleted:
                LevelCompletedEventArgs levelCompletedArgs = args as LevelCompletedEventArgs;
                OnLevelCompleted(levelCompletedArgs);
                break;
        }
    }

    public override void ApplyData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.ApplyData(specialEventSaveItem);

        // Restores the count without re-checking rewards, so no pending reward appears here.
        ProgressLevels = specialEventSaveItem.levelsCompleted;
    }

    public override void UpdateData(SpecialEventSaveItem specialEventSaveItem)
    {
        base.UpdateData(specialEventSaveItem);

        specialEventSaveItem.levelsCompleted = ProgressLevels;
    }

    public IEnumerable<int> GetProgressCheckPoints()
    {
        for (int i = 0; i < _packs.Length; ++i)
        {
            yield return _packs[i].level;
        }
    }

    public LineRewardsList GetPendingReward()
    {
        return _pendingReward;
    }

    public void TakePendingReward()
    {
        if (_pendingReward == null)
        {
            return;
        }

        _pendingReward.rewardsList.ReceiveAllRewards();

        if (AnalyticsController.HasInstance)
        {
            // Format fills the source id with the one-based pack index, so pack 0 is tracked as 1.
            var sourceStr = string.Format(_sourceId, _pendingReward.index + 1);
            AnalyticsController.Instance.TrackReward(_pendingReward.rewardsList, sourceStr, "events");
        }

        _pendingReward = null;
    }

    public void SetupProgres(int value)
    {
        ProgressLevels = value;
        CheckForReward();
    }

    public bool IsCompleted()
    {
        // With levelCount 10, progress 10 plus an unclaimed reward is not yet complete.
        return ProgressLevels >= levelCount && _pendingReward == null;
    }

    public BaseReward[] GetRewardData(int index)
    {
        return _packs[index].pack.GetRewards().ToArray();
    }

    public void OnPopupAction()
    {
        // Starts a level only if some filter uses no sequence mode; otherwise it only logs an
        // error.
        if (typesFilter.Any(x => x.sequenceMode == Match3Engine.LevelSequenceMod.None))
        {
            UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");

            gameWindow.OnStartMatch3ButtonClick(true);
        }
        else
        {
            Debug.LogError("Sequence mode is not supported!");
        }
    }

    private void OnLevelCompleted(LevelCompletedEventArgs levelCompletedArgs)
    {
        // Progress counts only while the owner reports started, which for a SpecialEventItem needs
        // every part started.
        if (!EventItem.IsStarted())
            return;

        if (levelCompletedArgs.isCompleted)
        {
            for (int i = 0; i < typesFilter.Length; ++i)
            {
                // The break makes a level matching several filters count once.
                if (typesFilter[i].CheckFilter(levelCompletedArgs.type))
                {
                    IncrementProgress();
                    break;
                }
            }
        }
    }

    void IncrementProgress()
    {
        ProgressLevels++;
        CheckForReward();
    }

    void CheckForReward()
    {
        for (int i = 0; i < _packs.Length; ++i)
        {
            // Only an exact match fires and the first matching pack wins: with packs at 3 and 6,
            // progress moving from 2 to 3 sets a pending reward with index 0, and 4 sets none. A
            // later match replaces any unclaimed pending reward.
            if (ProgressLevels == _packs[i].level)
            {
                _pendingReward = new LineRewardsList { index = i, rewardsList = GetRewardsList(_packs[i].pack) };
                break;
            }
        }
    }

    RewardsList GetRewardsList(BaseRewardPack pack)
    {
        List<BaseReward> rewards = new List<BaseReward>();

        rewards.AddRange(pack.GetRewards());

        return new RewardsList(rewards);
    }

    [Serializable]
    public class LineProductPack
    {
        public int level;
        public BaseRewardPack pack;
    }
}

public class LineRewardsList
{
    public int index;
    public RewardsList rewardsList;
}
