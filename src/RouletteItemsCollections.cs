using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings asset: every roulette item by id.
/// </summary>
public class RouletteItemsCollections : ScriptableObject
{
	public List<RouletteItem> items = new List<RouletteItem>();

	public RouletteItem GetItemById(string id)
	{
		return items.Find(x => x.id == id);
	}
}//EndOfclass
