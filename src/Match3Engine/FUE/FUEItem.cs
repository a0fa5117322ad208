using System;
using System.Collections.Generic;

namespace Match3Engine.FUE
{
	/// <summary>
	/// One tutorial: its key and the mechanic it teaches for each kind of match-3 game.
	/// </summary>
	[Serializable]
	public class FUEItem
	{
		[Serializable]
		public class MechanicEntry
		{
			public Match3Type type;
			public string key;
			public FUEMechanic mechanic;
		}

		public string key;
		public int level;
		public List<MechanicEntry> mechanics = new List<MechanicEntry>();

		/// <summary>
		/// The mechanic for this kind of game (and key, when one is given) on the item's level.
		/// </summary>
		public FUEMechanic GetMechanic(Match3Type type, string mechanicKey = null, int index = 0)
		{
			if (index != level)
			{
				return null;
			}
			var entry = mechanics.Find(x => x.type == type && (string.IsNullOrEmpty(mechanicKey) || x.key == mechanicKey));
			return entry == null ? null : entry.mechanic;
		}
	}
}
