public enum RewardSourceType
{
	Default,
	Purchase
}

/// <summary>
/// How a reward is granted: where it comes from and whether the grant skips the save and the UI
/// refresh.
/// </summary>
public struct RecieveRewardData
{
	public bool dontRefreshUI;
	public bool ignoreSave;
	public RewardSourceType type;
	public string sourceTypeId;
}
