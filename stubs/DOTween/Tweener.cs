// Headless stand-in for DOTween's Tweener (DG.Tweening): a tween that drives one value from its start to an end value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Tweener, this one has no ChangeStartValue, ChangeEndValue or ChangeValues,
    /// so a running tween's values can't be changed.
    /// </summary>
    public abstract class Tweener : Tween
    {
        internal float duration;

        internal override float LoopDuration => duration;

        internal override void ApplyLoop(float t, int loopIndex)
        {
            float norm = duration > 0f ? t / duration : 1f;
            if (norm > 1f) norm = 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) norm = 1f - norm;
            float e = EaseMath.Evaluate(easeType, easeCurve, norm);
            if (norm >= 1f) e = 1f;
            else if (norm <= 0f) e = 0f;
            ApplyEased(e);
        }

        /// <summary>Applies the value at eased progress e (0 = start value, 1 = exact end value).</summary>
        internal abstract void ApplyEased(float e);
    }

    /// <summary>A Tweener over any value, read with a getter and written with a setter.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        /// <summary>
        /// DOTween's TweenerCore takes three type arguments, and a plug-in does its interpolation;
        /// here a single T is used, and the lerp passed to the constructor does the interpolation.
        /// </summary>
        public T startValue;
        public T endValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            startValue = _getter();
        }

        internal override void ApplyEased(float e)
        {
            if (e >= 1f) _setter(endValue);
            else if (e <= 0f) _setter(startValue);
            else _setter(_lerp(startValue, endValue, e));
        }
    }

    /// <summary>Rotation by Euler angles (DORotate, DOLocalRotate), turning the short way per axis in RotateMode.Fast.</summary>
    internal sealed class RotationTweener : Tweener
    {
        private readonly Func<Vector3> _getEuler;
        private readonly Action<Quaternion> _setRotation;
        private readonly RotateMode _mode;
        private readonly Vector3 _target;
        private Vector3 _start;
        private Vector3 _end;
        private Vector3 _final;

        internal RotationTweener(Func<Vector3> getEuler, Action<Quaternion> setRotation, Vector3 target, float duration, RotateMode mode)
        {
            _getEuler = getEuler;
            _setRotation = setRotation;
            _target = target;
            _mode = mode;
            this.duration = duration;
        }

        internal override void Startup()
        {
            _start = _getEuler();
            Vector3 end = _target;
            // This stub treats WorldAxisAdd and LocalAxisAdd the same: both add the target Euler
            // angles to the start angles. In DOTween, the first turns about world axes and the
            // second about local axes, as Transform.Rotate does.
            if (_mode == RotateMode.WorldAxisAdd || _mode == RotateMode.LocalAxisAdd)
                end = new Vector3(_start.x + end.x, _start.y + end.y, _start.z + end.z);
            if (_mode == RotateMode.Fast)
                end = new Vector3(_start.x + ShortDelta(_start.x, end.x), _start.y + ShortDelta(_start.y, end.y), _start.z + ShortDelta(_start.z, end.z));
            _end = end;
            // The exact rotation set at the end.
            _final = _mode == RotateMode.Fast ? _target : _end;
        }

        private static float ShortDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }

        internal override void ApplyEased(float e)
        {
            Vector3 v = e >= 1f ? _final : e <= 0f ? _start : Tweens.Lerp(_start, _end, e);
            _setRotation(Quaternion.Euler(v.x, v.y, v.z));
        }
    }

    /// <summary>Movement of a Transform along waypoints (DOPath), at constant speed along the path.</summary>
    internal sealed class PathTweener : Tweener
    {
        private readonly Transform _transform;
        private readonly Vector3[] _waypoints;
        private readonly PathType _pathType;
        private readonly int _resolution;
        private Vector3[] _points;      // sampled path
        private float[] _lengths;       // cumulative length at each sample
        private float[] _wpLengths;     // cumulative length at each waypoint (index 0 = start position)
        private int _lastWaypoint = -1;

        internal PathTweener(Transform transform, Vector3[] waypoints, float duration, PathType pathType, int resolution)
        {
            _transform = transform;
            _waypoints = waypoints ?? new Vector3[0];
            _pathType = pathType;
            _resolution = resolution < 1 ? 1 : resolution;
            this.duration = duration;
            easeType = Ease.Linear;
        }

        internal override void Startup()
        {
            var wps = new Vector3[_waypoints.Length + 1];
            wps[0] = _transform.position;
            for (int i = 0; i < _waypoints.Length; i++)
                wps[i + 1] = _waypoints[i];
            var pts = new System.Collections.Generic.List<Vector3>();
            var wpIndexAtPoint = new System.Collections.Generic.List<int>();
            pts.Add(wps[0]);
            wpIndexAtPoint.Add(0);
            int steps = _pathType == PathType.Linear ? 1 : _resolution;
            for (int s = 0; s < wps.Length - 1; s++)
            {
                for (int k = 1; k <= steps; k++)
                {
                    Vector3 p = k == steps ? wps[s + 1] : CatmullRom(wps, s, k / (float)steps);
                    pts.Add(p);
                    wpIndexAtPoint.Add(k == steps ? s + 1 : -1);
                }
            }
            _points = pts.ToArray();
            _lengths = new float[_points.Length];
            _wpLengths = new float[wps.Length];
            for (int i = 1; i < _points.Length; i++)
            {
                _lengths[i] = _lengths[i - 1] + Tweens.Distance(_points[i - 1], _points[i]);
                if (wpIndexAtPoint[i] >= 0) _wpLengths[wpIndexAtPoint[i]] = _lengths[i];
            }
            _lastWaypoint = 0;
            FireWaypoint(0);
        }

        private static Vector3 CatmullRom(Vector3[] w, int seg, float t)
        {
            Vector3 p1 = w[seg];
            Vector3 p2 = w[seg + 1];
            Vector3 p0 = seg > 0 ? w[seg - 1] : Tweens.Sub(Tweens.Mul(p1, 2f), p2);
            Vector3 p3 = seg + 2 < w.Length ? w[seg + 2] : Tweens.Sub(Tweens.Mul(p2, 2f), p1);
            float t2 = t * t, t3 = t2 * t;
            float a = -0.5f * t3 + t2 - 0.5f * t;
            float b = 1.5f * t3 - 2.5f * t2 + 1f;
            float c = -1.5f * t3 + 2f * t2 + 0.5f * t;
            float d = 0.5f * t3 - 0.5f * t2;
            return new Vector3(
                a * p0.x + b * p1.x + c * p2.x + d * p3.x,
                a * p0.y + b * p1.y + c * p2.y + d * p3.y,
                a * p0.z + b * p1.z + c * p2.z + d * p3.z);
        }

        internal override void RewindValues()
        {
            _lastWaypoint = 0;
            base.RewindValues();
        }

        internal override void ApplyEased(float e)
        {
            if (_points == null || _points.Length == 0) return;
            float total = _lengths[_lengths.Length - 1];
            Vector3 pos;
            float dist;
            if (e >= 1f || total <= 0f)
            {
                dist = e >= 1f ? total : 0f;
                pos = e >= 1f ? _points[_points.Length - 1] : _points[0];
            }
            else
            {
                dist = e <= 0f ? 0f : e * total;
                int i = 1;
                while (i < _lengths.Length - 1 && _lengths[i] < dist) i++;
                float segLen = _lengths[i] - _lengths[i - 1];
                float f = segLen > 0f ? (dist - _lengths[i - 1]) / segLen : 1f;
                pos = Tweens.Lerp(_points[i - 1], _points[i], f);
            }
            _transform.position = pos;
            // Waypoint index: 0 is the start position, k is the k-th waypoint passed.
            int last = _wpLengths.Length - 1;
            int reached = 0;
            if (e >= 1f) reached = last;
            else
                for (int k = 1; k < last; k++)
                    if (dist + Epsilon >= _wpLengths[k]) reached = k;
            while (_lastWaypoint < reached)
            {
                _lastWaypoint++;
                FireWaypoint(_lastWaypoint);
                if (!active) return;
            }
        }
    }

    internal static class Tweens
    {
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
            => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

        public static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Mul(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static Color Lerp(Color a, Color b, float t)
            => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Color Add(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);

        public static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static TweenerCore<float> Float(DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
            => new TweenerCore<float>(getter, setter, end, duration, Lerp);

        public static TweenerCore<Vector3> Vector(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
            => new TweenerCore<Vector3>(getter, setter, end, duration, Lerp);

        public static TweenerCore<Color> Color(DOGetter<Color> getter, DOSetter<Color> setter, Color end, float duration)
            => new TweenerCore<Color>(getter, setter, end, duration, Lerp);
    }
}
