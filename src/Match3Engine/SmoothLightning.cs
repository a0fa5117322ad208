using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A pooled lightning bolt stretched from one point to another; FadeOut fades it and hands it back
	/// to its pool.
	/// </summary>
	public class SmoothLightning : EffectBase
	{
		public float fadeTime = 0.2f;

		public SmoothLightning Spawn(Transform parent, Vector3 from, Vector3 to)
		{
			base.Spawn(parent, from);
			var dir = to - from;
			transform.rotation = Quaternion.FromToRotation(Vector3.right, dir);
			transform.localScale = new Vector3(dir.magnitude, 1f, 1f);
			SetAlpha(1f);
			return this;
		}

		public void FadeOut()
		{
			SetAlpha(0f);
			Invoke("Despawn", fadeTime);
		}

		private void SetAlpha(float a)
		{
			foreach (var sr in GetComponentsInChildren<SpriteRenderer>())
			{
				var c = sr.color;
				sr.color = new Color(c.r, c.g, c.b, a);
			}
		}
	}//EndOfclass
}//EndOfnamespace
