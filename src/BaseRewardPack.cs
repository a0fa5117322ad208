/*
 * Asset type that supplies a set of rewards; each subclass decides what GetRewards yields.
 */
using UnityEngine;

using System.Collections.Generic;

public abstract class BaseRewardPack : ScriptableObject
{
    protected BaseRewardPack() { }

    public abstract IEnumerable<BaseReward> GetRewards();
}
