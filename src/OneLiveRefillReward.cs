/// <summary>
/// Adds as many hearts as the configured amount, so an amount of 1 adds one heart. It is shown with
/// the "oneliverefill" prefab and tracked as "life".
/// </summary>
public class OneLiveRefillReward : BaseReward
{
	public OneLiveRefillReward(int amount) : base(amount, RewardType.OneLiveRefill)
	{
	}

	public override string ToString()
	{
		return "OneLiveRefillReward";
	}

	public override string GetUIPrefabName()
	{
		return "oneliverefill";
	}

	public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
	{
		GameController.Instance.AddHearts(GetAmount());
	}

    public override string GetAnalyticsName()
    {
        return "life";
    }
}
