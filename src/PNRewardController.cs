using DataTypes;
using SimpleJSON;

/// <summary>
/// The reward a push notification carries: the game opened from a push holds its token, and the
/// game server tells which reward the token stands for. A token is used once.
/// </summary>
public class PNRewardController
{
	/// <summary>
	/// Token of the push the game was opened from; empty when there is none.
	/// </summary>
	public string Token { get; set; }

	public bool IsPNReward()
	{
		return !string.IsNullOrEmpty(Token);
	}

	public PNGetRewardResult TryReceiveReward(out RewardsList rewards)
	{
		rewards = null;
		if (string.IsNullOrEmpty(Token))
			return PNGetRewardResult.TokenIsEmpty;
		if (!GameServer.Instance.IsOnline())
			return PNGetRewardResult.ConnectionError;
		string rewardsJson;
		bool found = GameServer.Instance.TryGetPNReward(Token, out rewardsJson);
		Token = null;
		UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs { eventType = UIEventType.PNRewardUpdated });
		if (!found)
			return PNGetRewardResult.RewardNotFound;
		rewards = new RewardsList(JSON.Parse(rewardsJson).AsArray);
		return PNGetRewardResult.Success;
	}
}//EndOfclass
