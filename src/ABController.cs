using System.Collections.Generic;

/// <summary>
/// A/B-test level overrides by level number; empty unless a test assigns levels.
/// </summary>
public class ABController
{
	public Dictionary<int, ABLevelData> levels = new Dictionary<int, ABLevelData>();

	public ABLevelData GetABLevelData(int levelNum)
	{
		ABLevelData data;
		return levels.TryGetValue(levelNum, out data) ? data : null;
	}
}
