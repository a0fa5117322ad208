/*
 * Reward pack asset, created from the asset menu, that picks one weighted group of reward data at
 * random on each GetRewards call and builds new rewards for that group only.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeightedRewardsData
{
    public int weight = 0;
    public List<RewardData> rewardsData;
}

[CreateAssetMenu(menuName = "WeightedRewardPack")]
public class WeightedRewardPack : BaseRewardPack
{
    [SerializeField]
    private WeightedRewardsData[] _elements;

    public override IEnumerable<BaseReward> GetRewards()
    {
        // Each group's odds are its weight over the sum of the weights; an empty array throws.
        int total = 0;
        foreach (var element in _elements)
            total += element.weight;
        int roll = UnityEngine.Random.Range(0, total);
        // This is the fallback when no group matches. With all weights zero the roll is 0, no
        // group satisfies roll < weight, and the last group is chosen.
        var group = _elements[_elements.Length - 1];
        foreach (var element in _elements)
        {
            // The loop walks the weights as cumulative ranges. With weights 1 and 3 the total is
            // 4: a roll of 0 picks the first group, while a roll of 2 fails 2 < 1, drops to 1 and
            // picks the second.
            if (roll < element.weight)
            {
                group = element;
                break;
            }
            roll -= element.weight;
        }
        var baseRewardsList = new List<BaseReward>(group.rewardsData.Count);
        for (int i = 0; i < group.rewardsData.Count; i++)
        {
            baseRewardsList.Add(BaseReward.CreateRewardByRewardData(group.rewardsData[i]));
        }

        return baseRewardsList;
    }
}
