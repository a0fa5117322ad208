using System.Collections.Generic;

/// <summary>
/// The boosters the player bought for coins since the last level ended, for the level's analytics.
/// </summary>
public class GameResourcesController
{
	private readonly Dictionary<BoosterType, int> _boughtBoosters = new Dictionary<BoosterType, int>();

	public void AddBoughtBoosters(BoosterType type, int amount)
	{
		int count;
		_boughtBoosters.TryGetValue(type, out count);
		_boughtBoosters[type] = count + amount;
	}

	public Dictionary<BoosterType, int> GetBoughtBoosters()
	{
		return _boughtBoosters;
	}

	public void ClearBoughtBoosters()
	{
		_boughtBoosters.Clear();
	}
}
