// Headless stand-in for DOTween's chained settings (TweenSettingsExtensions, DG.Tweening).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool CanSet(Tween t) => t != null && t.active;

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (CanSet(t) && !t.started && !t.IsNested)
                t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (CanSet(t) && !t.started && !t.IsNested)
            {
                t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (CanSet(t))
            {
                t.easeType = ease;
                t.easeCurve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (CanSet(t))
            {
                t.easeType = Ease.INTERNAL_Custom;
                t.easeCurve = animCurve;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (CanSet(t) && !t.started && !t.IsNested)
            {
                t.delay = delay < 0f ? 0f : delay;
                t.delayDone = t.delay <= 0f;
                t.delayElapsed = 0f;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onComplete = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (CanSet(t)) t.onWaypointChange = action;
            return t;
        }
    }
}
