/// <summary>
/// Grants a fixed number of coins, so GetCoinsValue and GetReceivedCoinsValue both return the
/// configured amount.
/// </summary>
public class CoinsReward : BaseReward
{
    public CoinsReward(int amount) : base(amount, RewardType.Coins)
    {
    }

    public override string ToString()
    {
        return "CoinsReward";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        // The second argument is true for every source except Purchase. UI refresh is the negation
        // of dontRefreshUI, so RewardsList.ReceiveAllRewards, which sets that flag, suppresses the
        // refresh.
        GameController.Instance.AddCoins(_amount, recieveData.type != RewardSourceType.Purchase, recieveData.ignoreSave, !recieveData.dontRefreshUI);
    }

    public override string GetUIPrefabName()
    {
        return "coins";
    }

    public override int GetCoinsValue()
    {
        return _amount;
    }

    public override int GetReceivedCoinsValue()
    {
        return _amount;
    }

    public override string GetAnalyticsName()
    {
        return "coins";
    }
}
