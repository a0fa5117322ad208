using Match3Engine;

/// <summary>
/// Switches between the garden scene and the match-3 scene and tells the game which one is active.
/// </summary>
public class SceneLoader : MonoSingleton<SceneLoader>
{
	public const string GardenSceneName = "GardenScene";

	public string CurrentSceneName { get; private set; } = GardenSceneName;

	public void SceneManagerOnActiveSceneChanged(string previousScene, string newScene)
	{
		CurrentSceneName = newScene;
		if (GameController.HasInstance)
		{
			GameController.Instance.OnLevelChanged(newScene);
		}
	}

	/// <summary>
	/// Starts the match-3 game unless it is already on or the player has no heart to play with.
	/// </summary>
	public void TryStartMatch3()
	{
		var game = GameController.Instance;
		if (game.isMatch3Mode || (game.GetHearts() <= 0 && game.CanSubstractHeart()))
		{
			return;
		}
		LevelLoadController.Instance.StartMatch3Game();
	}
}//EndOfclass
