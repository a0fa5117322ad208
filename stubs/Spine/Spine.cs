// Headless stand-in for the Spine runtime (Spine): skeleton data of named animations with their durations, and an animation state that records what each track plays.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; this.duration = duration; }

        public string Name { get; private set; }
        public float duration;
        public float Duration { get { return duration; } }
    }

    public class SkeletonData
    {
        public readonly List<Animation> Animations = new List<Animation>();

        /// <summary>Null when the skeleton has no animation of that name.</summary>
        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { this.data = data; }

        public SkeletonData data;
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
    }

    public class AnimationState
    {
        private readonly SkeletonData m_Data;
        private readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(SkeletonData data) { m_Data = data; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = m_Data.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            var entry = new TrackEntry { Animation = animation, Loop = loop };
            m_Tracks[trackIndex] = entry;
            return entry;
        }
    }
}
