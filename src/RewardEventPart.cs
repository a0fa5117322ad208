/*
 * Event part holding reward packs; GetRewardsList builds one combined list from all packs and
 * caches it, and TakeReward grants that list once and clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardEventPart : EventPart
{
    [SerializeField]
    private BaseRewardPack[] _packs;
    [SerializeField]
    private string _sourceId;

    private RewardsList _rewardList;

    public override void OnInit()
    {
        
    }

    public bool IsRewardWaiting()
    {
        // True only after GetRewardsList has built a list that hasn't been taken.
        return _rewardList != null;
    }

    public RewardsList GetRewardsList()
    {
        if(_rewardList == null)
        {
            List<BaseReward> rewards = new List<BaseReward>();

            for (int i = 0; i < _packs.Length; i++)
            {
                rewards.AddRange(_packs[i].GetRewards());
            }

            _rewardList = new RewardsList(rewards);
        }

        return _rewardList;
    }

    public virtual RewardsList TakeReward()
    {
        if (_rewardList == null)
            return null;

        RewardsList rewardsList = _rewardList;
        // Cleared before granting, so a second call returns null.
        _rewardList = null;

        rewardsList.ReceiveAllRewards();

        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackReward(rewardsList, _sourceId, "events");
        }

        return rewardsList;
    }
}
