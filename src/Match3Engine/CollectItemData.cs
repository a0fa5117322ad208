/*
 * Carries, as a plain class of public fields with no methods, the settings for one collected item:
 * its transform, start position, punch direction, an optional GameObject factory, mode flags, and
 * start and end animation triggers, waits and scale.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Data for an item flying to its collect target.
    /// </summary>
    public class CollectItemData
    {
        public int id;
        public Transform item;
        public Vector3 bornPos;
        public Vector3 punchDir;
        public Func<GameObject> objGenerator;
        public bool manual;
        public bool simple;
        public string idSign;
        public float waitStartAnimationDuration;
        public float waitEndAnimationDuration;
        public bool hasCustomAnimation;
        public string startAnimationTrigger;
        public string endAnimationTrigger;
        public bool isCustomEndScale;
        public float endScaleFactor;
    }
}
