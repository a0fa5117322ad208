// Headless stand-in for DOTween's easing: maps normalized time to eased progress (DG.Tweening).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseMath
    {
        // t is in [0,1]; 0 and 1 map exactly to 0 and 1 so tweens start and end on their values.
        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            // A curve without keys (as a scene builder may leave it) eases linearly.
            if (curve != null) return curve.length > 0 ? curve.Evaluate(t) : t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(1f - u * u); }
                default: return t;
            }
        }
    }
}
