namespace Match3Engine
{
	/// <summary>
	/// A direction from a slot to its neighbour; Center is "not a neighbour", Null is "none".
	/// </summary>
	public enum Side
	{
		Top,
		Bottom,
		Left,
		Right,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Center,
		Null
	}
}
