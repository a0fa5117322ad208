using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weighted group of rewards.
/// </summary>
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
        // Every group has equal odds and weight is not used; an empty array throws.
        var rewardsData = _elements[UnityEngine.Random.Range(0, _elements.Length)];
        var baseRewardsList = new List<BaseReward>(rewardsData.rewardsData.Count);
        for (int i = 0; i < rewardsData.rewardsData.Count; i++)
        {
            baseRewardsList.Add(BaseReward.CreateRewardByRewardData(rewardsData.rewardsData[i]));
        }

        return baseRewardsList;
    }
}
