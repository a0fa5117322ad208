/*
 * Serializable int range; GetRandom excludes max, so 2..5 gives 2, 3 or 4.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
	[Serializable]
	public struct MinMaxValueInt
	{
		public MinMaxValueInt(int minValue, int maxValue)
		{
			min = minValue;
			max = maxValue;
		}

		public int min;
		public int max;

		public int GetRandom()
		{
			return UnityEngine.Random.Range(min, max);
		}
	}
}
