/// <summary>
/// Constants of the analytics reports.
/// </summary>
public static class AnalyticsConstants
{
	/// <summary>
	/// The boosters whose stock goes into the balance report, in its order.
	/// </summary>
	public static readonly BoosterType[] boosterAnalyticsIds = { BoosterType.Broom, BoosterType.Swap };

	/// <summary>
	/// The near-win weight of a colour block still on the field: each level of it is one more hit to clear.
	/// </summary>
	public static float GetStatsMissingColorBlock(int level)
	{
		return level;
	}
}
