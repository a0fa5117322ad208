/*
 * Reward that bundles several booster rewards and grants each of them in list order. Its own base
 * amount is zero coins, and its analytics name is null.
 */
using System.Collections.Generic;

public class BoostsPackReward : BaseReward
{
    private List<BoosterReward> _boosterRewards;

    public BoostsPackReward(List<BoosterReward> list)
    {
        _boosterRewards = list;
    }

    public override string GetUIPrefabName()
    {
        return string.Empty;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        // Each booster receives the default receive data, not the recieveData passed in here.
        _boosterRewards.ForEach(x=>x.ReceiveReward());
    }

    public override string GetAnalyticsName()
    {
        return null;
    }
}
