// Headless stand-in for DOTween's Sequence (DG.Tweening): a timeline of nested tweens, intervals and callbacks.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _duration;
        private float _lastTweenInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal override float LoopDuration => _duration;

        // ---- building ----

        public Sequence Append(Tween t)
        {
            float at = _duration;
            if (AddTween(at, t)) _lastTweenInsertTime = at;
            return this;
        }

        public Sequence Join(Tween t)
        {
            AddTween(_lastTweenInsertTime, t);
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (AddTween(atPosition, t)) _lastTweenInsertTime = atPosition;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            if (CanBuild() && interval > 0f) _duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            if (CanBuild() && interval > 0f) Shift(interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(_duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (!CanBuild() || callback == null) return this;
            if (atPosition < 0f) atPosition = 0f;
            AddItem(new Item { start = atPosition, callback = callback });
            if (atPosition > _duration) _duration = atPosition;
            return this;
        }

        /// <summary>
        /// Adds to a sequence that has started or been killed are dropped here without a message,
        /// whereas DOTween logs an error for them.
        /// </summary>
        private bool CanBuild() => active && !started;

        private bool CanAdd(Tween t)
        {
            if (!CanBuild() || t == null || t == this) return false;
            if (!t.active || t.IsNested || t.started) return false;
            return true;
        }

        private bool AddTween(float at, Tween t)
        {
            if (!CanAdd(t)) return false;
            if (at < 0f) at = 0f;
            TweenManager.Remove(t);
            t.owner = this;
            if (t.IsInfinite) t.loops = 1;
            float start = at + t.delay;
            t.delay = 0f;
            t.delayDone = true;
            t.playing = true;
            AddItem(new Item { start = start, tween = t });
            float end = start + t.FullDuration;
            if (end > _duration) _duration = end;
            return true;
        }

        private void AddItem(Item item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].start > item.start) i--;
            _items.Insert(i, item);
        }

        private void Shift(float by)
        {
            foreach (var it in _items) it.start += by;
            _duration += by;
            _lastTweenInsertTime += by;
        }

        // ---- playing ----

        internal override void ApplyLoop(float t, int loopIndex)
        {
            float pos = t;
            if (_duration > 0f && (easeCurve != null || easeType != Ease.Linear))
                pos = EaseMath.Evaluate(easeType, easeCurve, t / _duration) * _duration;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1)
                GoBackward(_duration - pos);
            else
                GoForward(pos);
        }

        private void GoForward(float pos)
        {
            for (int i = 0; i < _items.Count && active; i++)
            {
                var it = _items[i];
                if (it.done) continue;
                if (pos + Epsilon < it.start) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    Fire(it.callback);
                    continue;
                }
                var tw = it.tween;
                if (tw.dead) { it.done = true; continue; }
                if (tw.TargetGone()) { tw.dead = true; it.done = true; continue; }
                float local = pos - it.start;
                float full = tw.FullDuration;
                if (local > full) local = full;
                if (local < 0f) local = 0f;
                tw.EnsureStarted();
                tw.AdvanceTo(local);
                if (tw.complete) it.done = true;
            }
        }

        private void GoBackward(float pos)
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var tw = _items[i].tween;
                if (tw == null || tw.dead || !tw.started) continue;
                if (tw.TargetGone()) { tw.dead = true; continue; }
                float local = pos - _items[i].start;
                float full = tw.FullDuration;
                if (local > full) local = full;
                if (local < 0f) local = 0f;
                float d = tw.LoopDuration;
                int loop = d > 0f ? (int)(local / d) : 0;
                if (loop >= tw.loops) loop = tw.loops - 1;
                if (loop < 0) loop = 0;
                tw.ApplyLoop(d > 0f ? local - loop * d : 0f, loop);
            }
        }

        internal override void BeginLoop(int loopIndex)
        {
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1)
            {
                foreach (var it in _items) it.done = false;
                return;
            }
            RewindValues();
        }

        internal override void RewindValues()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var it = _items[i];
                it.done = false;
                it.tween?.ResetNested();
            }
        }

        internal override void KillInternal(bool fireOnKill)
        {
            if (!active) return;
            base.KillInternal(fireOnKill);
            foreach (var it in _items)
                if (it.tween != null) { it.tween.active = false; it.tween.playing = false; }
        }
    }
}
