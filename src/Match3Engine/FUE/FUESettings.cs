using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine.FUE
{
	/// <summary>
	/// The match-3 tutorials by level; level 0 is the low-moves tutorial.
	/// </summary>
	public class FUESettings : ScriptableObject
	{
		public bool disableFUE;
		public List<FUEItem> items = new List<FUEItem>();

		public FUEItem GetFUE(int level, Match3Type type, string key = null)
		{
			return items.Find(x => x.level == level && x.GetMechanic(type, key, level) != null);
		}
	}
}
