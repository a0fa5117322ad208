/// <summary>
/// The queue of the garden scene's game events; it is held while the match-3 game is on.
/// </summary>
public class GameEventsQueue
{
	public bool IsActive = true;

	private readonly System.Collections.Generic.List<GameEvent> _events = new System.Collections.Generic.List<GameEvent>();
	private GameEvent _current;

	/// <summary>
	/// Queues the event (once per non-null key) and runs what can run.
	/// </summary>
	public void Enqueue(GameEvent gameEvent)
	{
		if (gameEvent.Key == null || !_events.Exists(x => x.Key == gameEvent.Key))
		{
			_events.Add(gameEvent);
		}
		Process();
	}

	/// <summary>
	/// While active, runs the queued events one at a time, highest priority first and in order of
	/// arrival within a priority; called again (each frame) to move on once the running one ends.
	/// </summary>
	public void Process()
	{
		while (IsActive && _events.Count > 0 && (_current == null || _current.IsFinished()))
		{
			var next = _events[0];
			foreach (var e in _events)
			{
				if (e.Priority > next.Priority)
					next = e;
			}
			_events.Remove(next);
			_current = next;
			next.Execute();
		}
	}
}
