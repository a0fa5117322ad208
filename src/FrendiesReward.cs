/// <summary>
/// Grants the configured amount of frendies through the game controller. Its UI prefab is
/// "FrendiesUI" and its analytics name is "friendies".
/// </summary>
public class FrendiesReward : BaseReward
{
    public FrendiesReward(int amount) : base(amount, RewardType.Frendies)
    {
    }

    public override string GetUIPrefabName()
    {
        return "FrendiesUI";
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        GameController.Instance.AddFrendies(GetAmount());
    }

    public override string GetAnalyticsName()
    {
        return "friendies";
    }
}
