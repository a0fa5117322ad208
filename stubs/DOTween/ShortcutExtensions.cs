// Headless stand-in for DOTween's shortcut extensions on Transform, SpriteRenderer and Component (DG.Tweening).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static T Targeted<T>(T t, object target) where T : Tween
        {
            t.target = target;
            return TweenManager.Register(t);
        }

        // ---- Transform ----

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // Snapping is ignored in this stub, as in DOMoveX, DOMoveY and DOLocalMove, unlike
            // DOTween, where true rounds the tweened values to whole numbers.
            return Targeted(Tweens.Vector(() => target.position, v => target.position = v, endValue, duration), target);
        }

        public static TweenerCore<float> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Targeted(Tweens.Float(() => target.position.x, x =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(x, p.y, p.z);
            }, endValue, duration), target);
        }

        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Targeted(Tweens.Float(() => target.position.y, y =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, y, p.z);
            }, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Targeted(Tweens.Vector(() => target.localPosition, v => target.localPosition = v, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Targeted(Tweens.Vector(() => target.localScale, v => target.localScale = v, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Targeted(new RotationTweener(() => target.eulerAngles, q => target.rotation = q, endValue, duration, mode), target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Targeted(new RotationTweener(() => target.localEulerAngles, q => target.localRotation = q, endValue, duration, mode), target);
        }

        /// <summary>Moves along the waypoints (world space) at constant speed; OnWaypointChange gets 0 at the start and k on reaching path[k-1].</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // gizmoColor is ignored in this stub; DOTween uses it only to draw the path in the
            // editor.
            return Targeted(new PathTweener(target, path, duration, pathType, resolution), target);
        }

        // ---- SpriteRenderer ----

        public static TweenerCore<Color> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Targeted(Tweens.Color(() => target.color, c => target.color = c, endValue, duration), target);
        }

        public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Targeted(Tweens.Float(() => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration), target);
        }

        // ---- any Component ----

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
