/// <summary>
/// Five animation kinds for a flying element, valued 0 to 4 in declaration order.
/// </summary>
public enum FlyingElementAnimType
{
	M3Arc,
	M3ArcWithScale,
	M3UpThenTarget,
	M3UpThenTargetX3,
	tPointsAdded
}
