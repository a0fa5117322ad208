/// <summary>
/// The payload of an event raised through GameController.RaiseEvent.
/// </summary>
public class GameEventArgs
{
	public GameEventType eventType;
}
