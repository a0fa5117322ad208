// Headless stand-in for DOTween's static entry point and tween manager (DG.Tweening); tweens advance on game time.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;

        public static DG.Tweening.Sequence Sequence()
        {
            var s = new DG.Tweening.Sequence();
            s.autoKill = defaultAutoKill;
            s.loopType = defaultLoopType;
            TweenManager.Add(s);
            return s;
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Register(Tweens.Float(getter, setter, endValue, duration));
        }

        /// <summary>Kills the tweens whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
            {
                if (!t.active) continue;
                if (Equals(t.target, targetOrId))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    /// <summary>Holds the live top-level tweens and advances them once a frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenRunner _runner;
        private static int _lastFrame = int.MinValue;
        // Counts runner updates; a tween records the count at its creation and first advances on the next update.
        private static int _tick;

        // A host Reset drops every tween, including those without a target (DOTween.To).
        static TweenManager()
        {
            Host.OnReset += Clear;
        }

        internal static T Register<T>(T t) where T : Tween
        {
            t.autoKill = DOTween.defaultAutoKill;
            t.easeType = DOTween.defaultEaseType;
            t.loopType = DOTween.defaultLoopType;
            Add(t);
            return t;
        }

        internal static void Add(Tween t)
        {
            t.createdTick = _tick;
            _tweens.Add(t);
            EnsureRunner();
        }

        internal static void Remove(Tween t)
        {
            _tweens.Remove(t);
        }

        internal static Tween[] Snapshot() => _tweens.ToArray();

        internal static void Clear()
        {
            foreach (var t in _tweens) { t.active = false; t.playing = false; }
            _tweens.Clear();
            _lastFrame = int.MinValue;
        }

        private static void EnsureRunner()
        {
            if (_runner != null) return;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<DOTweenRunner>();
        }

        // Called by the runner's Update; advances tweens once per frame.
        internal static void FrameUpdate()
        {
            int frame = Time.frameCount;
            if (frame == _lastFrame) return;
            _lastFrame = frame;
            _tick++;
            Advance(Time.deltaTime, _tick);
        }

        // A tween created before this update (between frames, or earlier in this frame) advances now by the whole
        // frame step; one created while tweens are being advanced (in a callback) starts on the next update.
        // A tween that throws (in a setter or a callback) is killed; the other tweens still advance, and the
        // first exception is then rethrown so the engine reports it like one from an Update.
        private static void Advance(float dt, int tick)
        {
            if (_tweens.Count == 0) return;
            Exception first = null;
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active || t.IsNested || t.createdTick >= tick) continue;
                try
                {
                    t.Tick(dt);
                }
                catch (Exception e)
                {
                    t.KillQuiet();
                    if (first == null) first = e;
                    else Debug.LogException(e);
                }
            }
            if (first != null) ExceptionDispatchInfo.Capture(first).Throw();
        }
    }

    /// <summary>Hidden MonoBehaviour whose Update drives all tweens.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.FrameUpdate();
        }
    }
}
