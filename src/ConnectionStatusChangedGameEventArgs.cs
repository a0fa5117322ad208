/// <summary>
/// Raised when the connection to the game server is lost or comes back.
/// </summary>
public class ConnectionStatusChangedGameEventArgs : GameEventArgs
{
	public bool isOnline;
}
