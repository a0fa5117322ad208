using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class TransformExtensions
	{
		/// <summary>
		/// The world-space rectangle of a RectTransform (a plain Transform counts as a point), with its
		/// size multiplied by the given scale.
		/// </summary>
		public static Rect GetWorldRect(this Transform transform, Vector3 scale)
		{
			RectTransform rt = transform as RectTransform;
			Vector2 size = rt == null ? Vector2.zero : new Vector2(rt.rect.width * scale.x, rt.rect.height * scale.y);
			Vector3 pos = transform.position;
			return new Rect(pos.x - size.x / 2f, pos.y - size.y / 2f, size.x, size.y);
		}
	}
}
