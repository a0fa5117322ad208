public enum GameEventsPriority
{
	Normal,
	Highest
}

/// <summary>
/// A job queued in a GameEventsQueue: it starts with Execute and holds the queue until IsFinished.
/// </summary>
public abstract class GameEvent
{
	public GameEventsPriority Priority { get; protected set; }

	/// <summary>
	/// Events with the same non-null key are queued only once.
	/// </summary>
	public string Key { get; protected set; }

	public abstract void Execute();

	public abstract bool IsFinished();
}//EndOfclass
