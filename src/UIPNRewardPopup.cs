/// <summary>
/// Shows the reward of a push notification; taking it grants the rewards and closes the popup.
/// </summary>
public class UIPNRewardPopup : UIBaseWindow
{
	private RewardsList _rewards;

	public void SetData(RewardsList rewards)
	{
		_rewards = rewards;
	}

	public void OnTakeButtonClick()
	{
		if (_rewards != null)
		{
			// Each reward is saved and shown on the counters at once.
			_rewards.Rewards.ForEach(x => x.ReceiveReward());
			_rewards.InvokeAllPostActions();
			_rewards = null;
		}
		CloseWindow();
	}
}//EndOfclass
