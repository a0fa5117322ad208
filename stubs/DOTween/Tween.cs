// Headless stand-in for DOTween's Tween base class (DG.Tweening): timing, loops, delay and callbacks over game time.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const float Epsilon = 0.00001f;

        public object target;
        public float timeScale = 1f;

        public TweenCallback onComplete;
        public TweenCallback<int> onWaypointChange;

        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal bool delayDone;
        internal float delayElapsed;
        internal float position;
        internal int completedLoops;
        internal int createdTick;
        internal Sequence owner;
        // Set when the target was destroyed while the tween was inside a Sequence.
        internal bool dead;

        // While true, callbacks of tweens nested in a Sequence (and its inner callbacks) are not fired.
        internal static int suppressNestedCallbacks;

        internal bool IsNested => owner != null;
        internal bool IsInfinite => loops < 0;

        /// <summary>Length of one loop, without the delay.</summary>
        internal abstract float LoopDuration { get; }

        internal float FullDuration => IsInfinite ? float.PositiveInfinity : LoopDuration * loops;

        // Captures start values; called once, when the tween first plays after its delay.
        internal virtual void Startup() { }

        // Applies the state at time t (0..LoopDuration) inside loop loopIndex, moving forward (callbacks allowed).
        internal abstract void ApplyLoop(float t, int loopIndex);

        // Called when a new loop begins (loopIndex = number of completed loops).
        internal virtual void BeginLoop(int loopIndex) { }

        // Puts the tween back on its start values (used when a Sequence restarts a loop).
        internal virtual void RewindValues()
        {
            if (started) ApplyLoop(0f, 0);
        }

        internal bool TargetGone()
        {
            var o = target as UnityEngine.Object;
            return target != null && o == null;
        }

        internal void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
        }

        internal void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            if (IsNested && suppressNestedCallbacks > 0) return;
            cb();
        }

        internal void FireWaypoint(int index)
        {
            if (onWaypointChange == null) return;
            if (IsNested && suppressNestedCallbacks > 0) return;
            onWaypointChange(index);
        }

        // Called by the manager once a frame for top-level tweens.
        internal void Tick(float dt)
        {
            if (!active || !playing || complete) return;
            if (TargetGone()) { KillQuiet(); return; }
            dt *= timeScale;
            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed + Epsilon < delay) return;
                dt = Math.Max(0f, delayElapsed - delay);
                delayDone = true;
            }
            EnsureStarted();
            if (!active) return;
            position += dt;
            if (!IsInfinite && position > FullDuration) position = FullDuration;
            AdvanceTo(position);
        }

        // Moves forward to absolute position pos (loops included), firing loop and completion callbacks.
        internal void AdvanceTo(float pos)
        {
            float d = LoopDuration;
            if (d <= 0f)
            {
                ApplyLoop(0f, completedLoops);
                if (!active) return;
                if (IsInfinite) return;
                completedLoops = loops;
                Finish();
                return;
            }
            int guard = 0;
            while (active && !complete)
            {
                float loopEnd = (completedLoops + 1) * d;
                if (pos + Epsilon >= loopEnd)
                {
                    ApplyLoop(d, completedLoops);
                    if (!active) return;
                    completedLoops++;
                    if (!IsInfinite && completedLoops >= loops) { Finish(); return; }
                    BeginLoop(completedLoops);
                    if (++guard > 100000) return;
                    continue;
                }
                ApplyLoop(Math.Max(0f, pos - completedLoops * d), completedLoops);
                return;
            }
        }

        private void Finish()
        {
            complete = true;
            if (!IsNested) playing = false;
            Fire(onComplete);
            if (!IsNested && autoKill && active) KillInternal(true);
        }

        // Resets a nested tween so its owner Sequence can play it again.
        internal void ResetNested()
        {
            position = 0f;
            completedLoops = 0;
            complete = false;
            if (started && !dead) RewindValues();
        }

        internal void KillQuiet()
        {
            active = false;
            playing = false;
            TweenManager.Remove(this);
        }

        internal virtual void KillInternal(bool fireOnKill)
        {
            if (!active) return;
            active = false;
            playing = false;
            TweenManager.Remove(this);
        }

        // ---- Control (DOTween's TweenExtensions) ----

        public void Kill(bool complete = false)
        {
            if (!active || IsNested) return;
            if (complete) Complete();
            KillInternal(true);
        }

        public void Complete() { Complete(false); }

        /// <summary>Jumps to the end and fires OnComplete. withCallbacks also fires a Sequence's inner callbacks on the way.</summary>
        public void Complete(bool withCallbacks)
        {
            if (!active || IsNested || complete || IsInfinite) return;
            if (TargetGone()) { KillQuiet(); return; }
            delayDone = true;
            if (!withCallbacks) suppressNestedCallbacks++;
            try
            {
                EnsureStarted();
                if (!active) return;
                position = FullDuration;
                AdvanceTo(position);
            }
            finally
            {
                if (!withCallbacks) suppressNestedCallbacks--;
            }
        }

        public float Duration(bool includeLoops = true)
        {
            return includeLoops ? FullDuration : LoopDuration;
        }

        public bool IsComplete() { return complete; }

        public void Play()
        {
            if (!active || IsNested || playing || complete) return;
            playing = true;
        }

        public void Pause()
        {
            if (!active || IsNested || !playing) return;
            playing = false;
        }
    }
}
