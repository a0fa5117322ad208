using System.Collections.Generic;

/// <summary>
/// The player's resources by type, kept in the save.
/// </summary>
public class GameResources
{
	public Dictionary<GameResourceType, int> Resources = new Dictionary<GameResourceType, int>();

	public int GetResourceAmount(GameResourceType type)
	{
		int amount;
		return Resources.TryGetValue(type, out amount) ? amount : 0;
	}

	public void AddResources(GameResourceType type, int amount)
	{
		Resources[type] = GetResourceAmount(type) + amount;
	}
}
