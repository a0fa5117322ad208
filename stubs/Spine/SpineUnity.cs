// Headless stand-in for the Spine Unity components (Spine.Unity): a skeleton data asset listing animation names and durations, and the UI and world skeleton components that play them.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public string[] animationNames = new string[0];
        public float[] animationDurations = new float[0];

        private SkeletonData m_Data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (m_Data == null)
            {
                m_Data = new SkeletonData();
                // Builds the data once, pairing names and durations by index, and a name without a
                // duration gets 0; quiet is ignored here, whereas Spine reads the asset's skeleton
                // file.
                for (int i = 0; i < animationNames.Length; i++)
                    m_Data.Animations.Add(new Animation(animationNames[i], i < animationDurations.Length ? animationDurations[i] : 0f));
            }
            return m_Data;
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        private AnimationState m_State;

        public SkeletonData SkeletonData => skeletonDataAsset.GetSkeletonData(true);
        public AnimationState AnimationState => m_State ?? (m_State = new AnimationState(SkeletonData));
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        private Skeleton m_Skeleton;
        private AnimationState m_State;

        public Skeleton Skeleton => m_Skeleton ?? (m_Skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(true)));
        public AnimationState AnimationState => m_State ?? (m_State = new AnimationState(Skeleton.data));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : PropertyAttribute
    {
    }
}
