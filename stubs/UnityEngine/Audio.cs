// Stand-in for Unity's engine (headless): AudioClip and AudioSource placeholders that "play" in game time.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() : this("AudioClip", 0f) { }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        /// <summary>True from Play() until the clip's length has passed in game time (always while looping).</summary>
        public bool isPlaying =>
            m_Playing && clip != null && (loop || Time.s_Time < m_StartTime + clip.length - 1e-5);

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.s_Time;
        }

        public void Stop() => m_Playing = false;

        public void Pause() => m_Playing = false;

        public void PlayOneShot(AudioClip oneShot) { }
    }
}
