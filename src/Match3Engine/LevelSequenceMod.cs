namespace Match3Engine
{
	/// <summary>
	/// How LevelLoadController picks the levels it plays.
	/// </summary>
	public enum LevelSequenceMod
	{
		None,
		MainMode,
		FUEMode,
		DailyChallangeMode,
		InfinityMode,
		QuestMode
	}
}
