/*
 * Holds, as a ScriptableObject, one AnimationClip per named chip state plus an array of
 * string-keyed clips; it stores only references and has no lookup or playback logic.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Class contains all animations chips.
    /// </summary>
    public class ChipAnimations : ScriptableObject
    {
        /// <summary>
        /// Serializable so Unity can show and save the array entries; hash is a plain string field
        /// that is stored, not computed.
        /// </summary>
        [Serializable]
        public struct AnimationInfo
        {
            public string hash;
            public AnimationClip clip;
        }
        public AnimationClip AppearAnimation;
        public AnimationClip DestroyAnimation;
        public AnimationClip IdleAnimation;
        public AnimationClip FallAnimation;
        public AnimationClip FadeInAnimation;
        public AnimationClip FadeOutAnimation;
        public AnimationClip BumpDownAnimation;
        public AnimationClip LandingAnimation;
        public AnimationClip HintAnimation;
        public AnimationClip LockedAnimation;
        public AnimationClip DefeatAnimation;
        public AnimationInfo[] Animations;
    }
}
