/// <summary>
/// The kinds of event that GameController raises.
/// </summary>
public enum GameEventType
{
	ProgressLoaded,
	SaveProgress,
	LevelCompleted,
	QuestCompleted,
	SpecialEventsUpdated,
	ConnectionStatusChanged
}
