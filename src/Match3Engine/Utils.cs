using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Board geometry (sides, neighbour bits, tile border masks) and wait helpers.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// The four corners of a bordered tile, in the order of BorderedTile.borders.
		/// </summary>
		public enum TileBorder
		{
			LeftTop,
			LeftBottom,
			RightTop,
			RightBottom
		}

		public static readonly Side[] allSides =
		{
			Side.Top, Side.Bottom, Side.Left, Side.Right,
			Side.TopLeft, Side.TopRight, Side.BottomLeft, Side.BottomRight
		};

		// Neighbour bits, one per direction around a tile.
		const int L = 1, LT = 2, T = 4, RT = 8, R = 16, RB = 32, B = 64, LB = 128;

		/// <summary>
		/// Neighbour bit -> {dx, dy} of that neighbour.
		/// </summary>
		public static readonly Dictionary<int, int[]> DirMap = new Dictionary<int, int[]>
		{
			{ L, new[] { -1, 0 } },
			{ LT, new[] { -1, 1 } },
			{ T, new[] { 0, 1 } },
			{ RT, new[] { 1, 1 } },
			{ R, new[] { 1, 0 } },
			{ RB, new[] { 1, -1 } },
			{ B, new[] { 0, -1 } },
			{ LB, new[] { -1, -1 } }
		};

		/// <summary>
		/// The neighbour bits that shape each corner: its two sides and the diagonal between them.
		/// </summary>
		public static readonly Dictionary<TileBorder, int[]> GroundBorderNears = new Dictionary<TileBorder, int[]>
		{
			{ TileBorder.LeftTop, new[] { L, LT, T } },
			{ TileBorder.LeftBottom, new[] { L, LB, B } },
			{ TileBorder.RightTop, new[] { R, RT, T } },
			{ TileBorder.RightBottom, new[] { R, RB, B } }
		};

		/// <summary>
		/// Per corner, the bordered-neighbour patterns that have a sprite; the index is the sprite index:
		/// 0 outer corner, 1 edge along the first side, 2 edge along the second side, 3 inner corner,
		/// 4 outer corner with the diagonal neighbour present.
		/// </summary>
		public static readonly Dictionary<TileBorder, int[]> GroundBorderMasks = new Dictionary<TileBorder, int[]>
		{
			{ TileBorder.LeftTop, CornerMasks(L, LT, T) },
			{ TileBorder.LeftBottom, CornerMasks(L, LB, B) },
			{ TileBorder.RightTop, CornerMasks(R, RT, T) },
			{ TileBorder.RightBottom, CornerMasks(R, RB, B) }
		};

		/// <summary>
		/// The same patterns for paths (animal roads).
		/// </summary>
		public static readonly Dictionary<TileBorder, int[]> PathBorderMasks = new Dictionary<TileBorder, int[]>(GroundBorderMasks);

		static int[] CornerMasks(int side1, int diagonal, int side2)
		{
			return new[] { side1 | diagonal | side2, side1 | diagonal, diagonal | side2, diagonal, side1 | side2 };
		}

		public static Side MirrorSide(Side s)
		{
			switch (s)
			{
				case Side.Top: return Side.Bottom;
				case Side.Bottom: return Side.Top;
				case Side.Left: return Side.Right;
				case Side.Right: return Side.Left;
				case Side.TopLeft: return Side.BottomRight;
				case Side.TopRight: return Side.BottomLeft;
				case Side.BottomLeft: return Side.TopRight;
				case Side.BottomRight: return Side.TopLeft;
				default: return s;
			}
		}

		public static int SideOffsetX(Side s)
		{
			switch (s)
			{
				case Side.Left:
				case Side.TopLeft:
				case Side.BottomLeft: return -1;
				case Side.Right:
				case Side.TopRight:
				case Side.BottomRight: return 1;
				default: return 0;
			}
		}

		public static int SideOffsetY(Side s)
		{
			switch (s)
			{
				case Side.Top:
				case Side.TopLeft:
				case Side.TopRight: return 1;
				case Side.Bottom:
				case Side.BottomLeft:
				case Side.BottomRight: return -1;
				default: return 0;
			}
		}

		/// <summary>
		/// The side of from on which to lies, for the four swap directions; Center when they are not
		/// side by side.
		/// </summary>
		public static Side GetSwapSideBySlot(Slot from, Slot to)
		{
			if (from && to)
			{
				int dx = to.x - from.x, dy = to.y - from.y;
				if (dx == 0 && dy == 1) return Side.Top;
				if (dx == 0 && dy == -1) return Side.Bottom;
				if (dx == -1 && dy == 0) return Side.Left;
				if (dx == 1 && dy == 0) return Side.Right;
			}
			return Side.Center;
		}

		/// <summary>
		/// Ends once cond has held for delay seconds without a break.
		/// </summary>
		public static IEnumerator WaitFor(Func<bool> cond, float delay)
		{
			yield return new WaitWhile(cond, delay);
		}

		/// <summary>
		/// Keeps waiting until cond has been true for delay seconds in a row; a false frame starts the
		/// count again. The instance can be yielded again after it has ended.
		/// </summary>
		public class WaitWhile : CustomYieldInstruction
		{
			readonly Func<bool> _cond;
			readonly float _delay;
			float _since = -1f;

			public WaitWhile(Func<bool> cond, float delay)
			{
				_cond = cond;
				_delay = delay;
			}

			public override bool keepWaiting
			{
				get
				{
					if (!_cond())
					{
						_since = -1f;
						return true;
					}
					if (_since < 0f)
						_since = Time.time;
					if (Time.time - _since < _delay)
						return true;
					_since = -1f;
					return false;
				}
			}
		}//EndOfclass

		/// <summary>
		/// The vector turned by deg degrees counter-clockwise around the z axis.
		/// </summary>
		public static Vector3 Rotate2DVec(this Vector3 v, float deg)
		{
			float rad = deg * Mathf.Deg2Rad;
			float c = Mathf.Cos(rad), s = Mathf.Sin(rad);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		/// <summary>
		/// The name of a clip the animation is playing, or null.
		/// </summary>
		public static string GetCurrAnimationName(Animation anim)
		{
			foreach (AnimationState state in anim)
			{
				if (anim.IsPlaying(state.name))
					return state.name;
			}
			return null;
		}
	}//EndOfclass
}//EndOfnamespace
