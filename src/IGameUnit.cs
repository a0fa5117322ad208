/// <summary>
/// A part of the meta-game that GameController hands its events and scene changes to.
/// </summary>
public interface IGameUnit
{
	void OnGameEvent(GameEventArgs args);

	void OnLevelChanged(string levelName);
}
