/// <summary>
/// Adds the configured number of keys. ignoreSave passes straight through, and the UI refresh is
/// skipped when dontRefreshUI is set, as RewardsList.ReceiveAllRewards does.
/// </summary>
public class KeysReward : BaseReward
{
    public KeysReward(int amount) : base(amount, RewardType.Keys)
    {
    }

    public override string GetUIPrefabName()
    {
        return "keys";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        GameController.Instance.AddKeys(GetAmount(), recieveData.ignoreSave, !recieveData.dontRefreshUI);
    }

    public override string GetAnalyticsName()
    {
        return "keys";
    }
}
