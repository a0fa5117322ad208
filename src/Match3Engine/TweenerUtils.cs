using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Tween paths shared by flying pieces.
	/// </summary>
	public static class TweenerUtils
	{
		//! Speed, in world units a second, of a straight flight.
		public const float FLY_SPEED = 20f;
		//! Waypoints of a spiral path.
		private const int SPIRAL_POINTS = 12;

		//! Time of a straight flight between two points.
		public static float GetDuration(Vector3 from, Vector3 to)
		{
			return Vector3.Distance(from, to) / FLY_SPEED;
		}

		/// <summary>
		/// Moves the object from "from" to "to" on an arc that swings out to the left or right of the
		/// straight line: the arc leaves "from" at "angle" degrees off the line and turns back onto the
		/// target.
		/// </summary>
		public static Tweener MoveBySpiral(GameObject go, Vector3 from, Vector3 to, float duration,
			PathType pathType, PathMode pathMode, float angle, bool toLeft)
		{
			var dir = to - from;
			var side = new Vector3(-dir.y, dir.x, 0f) * (toLeft ? 1f : -1f);
			var bulge = (float)System.Math.Tan(angle * Mathf.Deg2Rad) * 0.5f;
			var path = new Vector3[SPIRAL_POINTS];
			for (int i = 1; i <= SPIRAL_POINTS; i++)
			{
				float t = (float)i / SPIRAL_POINTS;
				path[i - 1] = Vector3.Lerp(from, to, t) + side * (Mathf.Sin(t * Mathf.PI) * bulge);
			}
			go.transform.position = from;
			return go.transform.DOPath(path, duration, pathType, pathMode);
		}
	}//EndOfclass
}//EndOfnamespace
