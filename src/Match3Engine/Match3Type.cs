namespace Match3Engine
{
	/// <summary>
	/// The kind of match-3 game being played; tutorials are set up per kind.
	/// </summary>
	public enum Match3Type
	{
		Classic
	}
}
