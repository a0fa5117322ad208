/// <summary>
/// The garden's scripted actions: paused while the match-3 game is on and held while a cut scene
/// is open.
/// </summary>
public class ActionManager : MonoSingleton<ActionManager>
{
	public bool IsPaused { get; private set; }

	public bool IsCutSceneOpen { get; set; }

	/// <summary>
	/// True while a garden action is under way.
	/// </summary>
	public bool IsRunning { get; set; }

	public void Pause(bool pause)
	{
		IsPaused = pause;
	}
}//EndOfclass
