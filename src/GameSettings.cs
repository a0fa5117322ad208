using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game balance: the playable levels, hearts, booster prices and unlock levels, and the deals
/// offered when a level is failed.
/// </summary>
public class GameSettings : ScriptableObject
{
	[Serializable]
	public class BoosterParams
	{
		public BoosterType type;
		public int price;
		public int minMatch3Level;
	}

	[Serializable]
	public class DealForFail
	{
		public int PackageIndex;
		public int price;
		public int moves;
		public int time;
	}

	public int playableLevelsLimit;
	public int maxHearts;
	public int heartRecoverySeconds;
	public List<BoosterParams> boosters = new List<BoosterParams>();

	private BoosterParams GetBoosterParams(BoosterType type)
	{
		return boosters.Find(x => x.type == type);
	}

	public int GetBoosterPrice(BoosterType type)
	{
		var param = GetBoosterParams(type);
		return param == null ? 0 : param.price;
	}

	public int GetBoosterMinMatch3Level(BoosterType type)
	{
		var param = GetBoosterParams(type);
		return param == null ? 0 : param.minMatch3Level;
	}
}
