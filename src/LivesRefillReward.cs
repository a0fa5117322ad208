/// <summary>
/// Refills hearts through the game controller. The configured amount is stored in the base class
/// but is not used when receiving, unlike OneLiveRefillReward, which adds exactly that many hearts.
/// </summary>
public class LivesRefillReward : BaseReward
{
	public LivesRefillReward(int amount) : base(amount, RewardType.LivesRefill)
	{
	}

	public override string ToString()
	{
		return "LivesRefillReward";
	}

	public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
	{
		GameController.Instance.RefillHearts();
	}

    public override string GetUIPrefabName()
    {
        return "lives_refill";
    }

    public override string GetAnalyticsName()
    {
        return "lives_refill";
    }
}
