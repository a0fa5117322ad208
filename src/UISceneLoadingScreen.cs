/// <summary>
/// The screen shown while a scene loads; in Locations mode it stands for the loading of the location bundles.
/// </summary>
public class UISceneLoadingScreen : UIBaseWindow
{
	public enum LoadingMode
	{
		Default,
		Locations
	}

	public void ChangeLoadingMode(LoadingMode mode)
	{
	}
}//EndOfclass
