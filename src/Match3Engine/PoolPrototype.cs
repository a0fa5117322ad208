using System;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A prefab with the name its pool is keyed by.
	/// </summary>
	[Serializable]
	public class PoolPrototype
	{
		public string name;
		public GameObject prototype;
	}//EndOfclass
}//EndOfnamespace
