using System;
using UnityEngine;

/// <summary>
/// What a flying reward animation does: totalRewardCount items fly from startPoint to endPoint,
/// delayStep apart; endFlyingItem gets the number landed so far and callback runs after the last.
/// </summary>
public class UIFlyingAnimParams
{
	public Vector3 startPoint;
	public Vector3 endPoint;
	public Rect startWorldRect;
	public Rect endWorldRect;
	public Action callback;
	public Action<int> endFlyingItem;
	public FlyingElementAnimType flyingAnimType;
	public int totalRewardCount = 1;
	public float delayStep;
}//EndOfclass
