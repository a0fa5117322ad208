using System;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Flies the object straight to the target in flyTime (scaled by timeScale), scaling it on the way,
	/// and calls endCallback on arrival.
	/// </summary>
	public class SimpleFlyAnimation : FlyAnimation
	{
		public float flyTime = 0.6f;

		public override float FlyTo(Vector3 pos, float scale = 1f, float timeScale = 1f, Action endCallback = null)
		{
			float duration = flyTime * timeScale;
			Sequence seq = DOTween.Sequence();
			seq.Append(transform.DOMove(pos, duration).SetEase(Ease.InOutQuad));
			seq.Join(transform.DOScale(scale, duration));
			seq.OnComplete(() => { if (endCallback != null) endCallback(); });
			return duration;
		}
	}//EndOfclass
}//EndOfnamespace
