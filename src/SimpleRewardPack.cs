/*
 * Reward pack asset, created from the asset menu, that builds a new reward object for each entry
 * of rewardsData, in order, on every GetRewards call.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SimpleRewardPack")]
public class SimpleRewardPack : BaseRewardPack
{
    public List<RewardData> rewardsData;

    public override IEnumerable<BaseReward> GetRewards()
    {
        var baseRewardsList = new List<BaseReward>(rewardsData.Count);
        for (int i = 0; i < rewardsData.Count; i++)
        {
            baseRewardsList.Add(BaseReward.CreateRewardByRewardData(rewardsData[i]));
        }

        return baseRewardsList;
    }
}
