/// <summary>
/// The passers-by walking in the garden; paused while a cut scene is shown.
/// </summary>
public class PassersController : MonoSingleton<PassersController>
{
	public bool IsPaused { get; private set; }

	public void PauseSystem(bool pause)
	{
		IsPaused = pause;
	}
}//EndOfclass
