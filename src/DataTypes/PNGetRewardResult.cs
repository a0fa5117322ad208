namespace DataTypes
{
	/// <summary>
	/// Outcome of asking the game server for the reward of the push notification the game was
	/// opened from.
	/// </summary>
	public enum PNGetRewardResult
	{
		Success,
		TokenIsEmpty,
		ConnectionError,
		RewardNotFound
	}
}//EndOfnamespace
