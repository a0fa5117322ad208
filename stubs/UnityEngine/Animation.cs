// Stand-in for Unity's engine (headless): legacy Animation that "plays" clips for their length in game time; Animator; curves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }

        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>The playback state of one clip. Its time runs with game time while it plays.</summary>
    public sealed class AnimationState
    {
        internal bool m_Playing;
        double m_BaseTime;
        double m_StartGameTime;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }

        bool Looping => (wrapMode == WrapMode.Default ? clip.wrapMode : wrapMode) is WrapMode.Loop or WrapMode.PingPong;
        bool Clamps => (wrapMode == WrapMode.Default ? clip.wrapMode : wrapMode) == WrapMode.ClampForever;

        double RawTime => m_Playing ? m_BaseTime + (Time.s_Time - m_StartGameTime) * speed : m_BaseTime;

        /// <summary>Game time at which a playing once-clip ends.</summary>
        internal double EndGameTime => m_StartGameTime + (length - m_BaseTime) / Math.Max(1e-6, speed);

        public float time
        {
            get { Settle(); return (float)RawTime; }
            set { m_BaseTime = value; m_StartGameTime = Time.s_Time; }
        }

        internal bool IsPlaying { get { Settle(); return m_Playing; } }

        internal void Start(double fromTime, double atGameTime)
        {
            m_BaseTime = fromTime;
            m_StartGameTime = atGameTime;
            m_Playing = true;
        }

        internal void Stop()
        {
            m_Playing = false;
            m_BaseTime = 0;
        }

        /// <summary>A once-clip stops and rewinds when its time passes its length.</summary>
        internal void Settle()
        {
            if (!m_Playing || Looping || Clamps || speed <= 0f) return;
            if (RawTime >= length - 1e-5) Stop();
        }

        public static implicit operator bool(AnimationState s) => s != null;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
        readonly List<string> m_ClipNames = new List<string>();
        [NonSerialized] Dictionary<string, AnimationState> m_States;
        [NonSerialized] List<string> m_Queue;

        AnimationClip m_Clip;

        /// <summary>The default clip (also playable by its name).</summary>
        public AnimationClip clip
        {
            get => m_Clip;
            set
            {
                m_Clip = value;
                if (value != null && m_States != null && !m_States.ContainsKey(value.name)) m_States[value.name] = new AnimationState(value.name, value);
            }
        }

        public bool playAutomatically { get; set; } = true;

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new Dictionary<string, AnimationState>();
                for (int i = 0; i < m_Clips.Count; i++) m_States[m_ClipNames[i]] = new AnimationState(m_ClipNames[i], m_Clips[i]);
                if (clip != null && !m_States.ContainsKey(clip.name)) m_States[clip.name] = new AnimationState(clip.name, clip);
                return m_States;
            }
        }

        List<string> Queue => m_Queue ??= new List<string>();

        public AnimationState this[string name]
        {
            get
            {
                Settle();
                return name != null && States.TryGetValue(name, out AnimationState s) ? s : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            int i = m_ClipNames.IndexOf(newName);
            if (i >= 0) { m_Clips[i] = clip; }
            else { m_Clips.Add(clip); m_ClipNames.Add(newName); }
            if (m_States != null) m_States[newName] = new AnimationState(newName, clip);
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_ClipNames.IndexOf(name);
            if (i >= 0) return m_Clips[i];
            return clip != null && clip.name == name ? clip : null;
        }

        public bool isPlaying
        {
            get
            {
                Settle();
                foreach (AnimationState s in States.Values) if (s.IsPlaying) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            Settle();
            return name != null && States.TryGetValue(name, out AnimationState s) && s.IsPlaying;
        }

        public bool Play() => clip != null && Play(clip.name);

        /// <summary>
        /// The mode is ignored. Play(string, PlayMode) below also stops every other clip, with no
        /// layers, where Unity's StopSameLayer stops only clips on the same layer.
        /// </summary>
        public bool Play(PlayMode mode) => Play();

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        /// <summary>Stops the others and plays the named clip from its start (or keeps it going if it is playing).</summary>
        public bool Play(string animation, PlayMode mode)
        {
            if (animation == null || !States.TryGetValue(animation, out AnimationState s)) return false;
            Queue.Clear();
            foreach (AnimationState o in States.Values) if (o != s) o.Stop();
            if (!s.IsPlaying) s.Start(0, Time.s_Time);
            return true;
        }

        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers);

        /// <summary>Plays the clip once the ones playing now have ended.</summary>
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            // Returns the clip's own state, where Unity plays queued clips on a separate copy of
            // the state and returns that copy.
            if (animation == null || !States.TryGetValue(animation, out AnimationState s)) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation);
            else Queue.Add(animation);
            return s;
        }

        public void Stop()
        {
            Queue.Clear();
            foreach (AnimationState s in States.Values) s.Stop();
        }

        /// <summary>
        /// Does nothing here, whereas Unity applies the current animation state to the object.
        /// </summary>
        public void Sample() { }

        /// <summary>Starts queued clips at the game time the previous ones ended.</summary>
        void Settle()
        {
            if (m_Queue == null || m_Queue.Count == 0) return;
            while (Queue.Count > 0)
            {
                double end = -1;
                foreach (AnimationState s in States.Values)
                {
                    if (!s.m_Playing) continue;
                    double e = s.EndGameTime;
                    if (e > Time.s_Time + 1e-5) return; // still playing
                    end = Math.Max(end, e);
                    s.Stop();
                }
                string next = Queue[0];
                Queue.RemoveAt(0);
                if (!States.TryGetValue(next, out AnimationState ns)) continue;
                ns.Start(0, end < 0 ? Time.s_Time : end);
            }
        }

        internal override void SendOnEnable()
        {
            if (playAutomatically && clip != null) Play();
        }

        public IEnumerator GetEnumerator() => States.Values.GetEnumerator();
    }

    /// <summary>Animator parameters without a state machine; Play records the state name.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> m_Triggers = new HashSet<string>();

        /// <summary>The last state passed to Play (headless: no state machine runs).</summary>
        public string currentStateName { get; private set; }

        public void SetBool(string name, bool value) => m_Params[name] = value;
        /// <summary>
        /// A trigger stays in the set, where Unity's state machine resets it once a transition uses
        /// it.
        /// </summary>
        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void Play(string stateName) => currentStateName = stateName;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, evaluated linearly between them and clamped outside.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve() { m_Keys = Array.Empty<Keyframe>(); }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? Array.Empty<Keyframe>(); }

        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value ?? Array.Empty<Keyframe>(); }
        public int length => m_Keys.Length;

        /// <summary>
        /// Unity interpolates with the keys' tangents, so values match only on linear segments such
        /// as those built by Linear; for example, keys (0,0) and (2,10) give 2.5 at t = 0.5.
        /// </summary>
        public float Evaluate(float t)
        {
            if (m_Keys.Length == 0) return 0f;
            if (t <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (t <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time) : b.value;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }
}
