namespace Match3Engine
{
	/// <summary>
	/// A cell position on the field.
	/// </summary>
	public struct Point
	{
		public int X;
		public int Y;
	}
}//EndOfnamespace
