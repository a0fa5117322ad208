/*
 * Holds plain data for purchasable extras: moves, time, bundles of moves, time and boosters, and
 * returned lizards. Each class has only public fields and no behaviour.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Goods
	{
		public Goods ()
		{
		}
	}

	public class ExtraMoves : Goods
	{
		public int Count;
	}

	public class ExtraTime : Goods
	{
		public float Count;
	}

	public class ExtraBundle : Goods
	{
		public int MovesCount;
		public float TimeAdd;
		public int BombsCount;
		public int DynamiteCount;
		public int WarheadsCount;
		public int MegaBombCount;
		public int DepthBombCount;
		public int LightningCount;
		public int HammerCount;
		public int SwapCount;
	}

	public class ReturnLizards : Goods
	{
		public int Count;
	}
}
