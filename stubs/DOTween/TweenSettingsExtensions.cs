// Headless stand-in for DOTween's chained settings (TweenSettingsExtensions, DG.Tweening).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool CanSet(Tween t) => t != null && t.active;

        public static T SetAutoKill<T>(this T t) where T : Tween { return SetAutoKill(t, true); }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (CanSet(t) && !t.IsNested) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (CanSet(t)) t.id = objectId;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (CanSet(t)) t.target = target;
            return t;
        }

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

        public static T SetRelative<T>(this T t) where T : Tween { return SetRelative(t, true); }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (CanSet(t) && !t.started) t.isRelative = isRelative;
            return t;
        }

        /// <summary>Accepted; every tween runs on the engine's game time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return t; }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onPlay = action;
            return t;
        }

        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onPause = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onRewind = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (CanSet(t)) t.onKill = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (CanSet(t)) t.onWaypointChange = action;
            return t;
        }

        /// <summary>Makes a Tweener go from the given end value back to the current one.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (CanSet(t) && !t.started) t.isFrom = true;
            return t;
        }
    }
}
