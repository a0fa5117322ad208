/*
 * Holds an ordered list of rewards built from JSON, from serialized reward data or from an
 * existing list. It grants them all, runs their post actions, sums the coins received and joins
 * their analytics names. Granting and post actions both go through the rewards in list order but
 * are separate calls, and ShopReward, for example, splits its unlock between the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimpleJSON;

public class RewardsList
{
    public List<BaseReward> Rewards;

    public RewardsList(JSONArray rewardsJSON, string fieldName = "id")
    {
        Rewards = new List<BaseReward>();

        for(var i = 0; i < rewardsJSON.Count; i++)
        {
            // The type name is matched against RewardType without regard to case, and an unknown
            // name makes Enum.Parse throw. fieldName lets callers read the type from a key other
            // than "id".
            var rewardType = (RewardType)Enum.Parse(typeof(RewardType), rewardsJSON[i][fieldName], true);
            var rewardAmount = rewardsJSON[i]["amount"].AsInt;
            var rewardItemId = rewardsJSON[i]["itemId"];
            var reward = BaseReward.CreateRewardByRewardData(new RewardData() { type = rewardType, amount = rewardAmount, itemId = rewardItemId});

            Rewards.Add(reward);
        }
    }

    public RewardsList(IEnumerable<RewardDataOldFormat> list)
    {
        Rewards = list
            .Select(x => BaseReward.CreateRewardByRewardData(x.ToNewFormat()))
            .ToList();
    }

    public RewardsList(IEnumerable<RewardData> list)
    {
        Rewards = list
            .Select(BaseReward.CreateRewardByRewardData)
            .ToList();
    }

    public RewardsList(List<BaseReward> list)
    {
        // The caller's list is kept by reference, so later changes to it also show here.
        Rewards = list;
    }

    public void ReceiveAllRewards(RewardSourceType type = RewardSourceType.Default)
    {
        // dontRefreshUI is always true here, so coin and key rewards are added without a UI
        // refresh.
        Rewards.ForEach(x => x.ReceiveReward(new RecieveRewardData() { dontRefreshUI = true, type = type}));
    }

    public void ReceiveAllRewards(string sourceTypeId, RewardSourceType type = RewardSourceType.Default)
    {
        Rewards.ForEach(x => x.ReceiveReward(new RecieveRewardData() { dontRefreshUI = true, type = type, sourceTypeId = sourceTypeId }));
    }

    public int GetReceivedCoinsValue()
    {
        // Adds up each reward's received value. A CoinsReward of 50 plus a RandomCoinsReward that
        // rolled 12 gives 62, and every other reward adds its own GetReceivedCoinsValue.
        return Rewards.Count <= 0 ? 0 : Rewards.Sum(x => x.GetReceivedCoinsValue());
    }

    public void InvokeAllPostActions()
    {
        Rewards.ForEach(x => x.DoPostAction());
    }

    public CoinsReward GetCoinsReward()
    {
        return Rewards.FirstOrDefault(x => x is CoinsReward) as CoinsReward;
    }

    public T GetRewardByType<T>() where T : BaseReward
    {
        return Rewards.FirstOrDefault(x => x is T) as T;
    }

    public string GetFullAnalyticsName()
    {
        var stringBuilder = new StringBuilder();
        for(var i = 0; i < Rewards.Count; i++)
        {
            stringBuilder.Append(Rewards[i].GetFullAnalyticsName());
            // Commas go only between entries: coins followed by keys gives "coins,keys", and an
            // empty list gives an empty string.
            if(i < Rewards.Count - 1)
            {
                stringBuilder.Append(',');
            }
        }
        return stringBuilder.ToString();
    }

    public string GetAnalyticsName()
    {
        var stringBuilder = new StringBuilder();
        for (var i = 0; i < Rewards.Count; i++)
        {
            stringBuilder.Append(Rewards[i].GetAnalyticsName());
            if (i < Rewards.Count - 1)
            {
                stringBuilder.Append(',');
            }
        }
        return stringBuilder.ToString();
    }
}
