using TMPro;
using Match3Engine;

/// <summary>
/// The win window: the level, the coins and keys it gave; continuing ends the level and goes back
/// to the garden.
/// </summary>
public class UILevelCompleteWindow : UIBaseWindow
{
	public TMP_Text levelText;
	public TMP_Text coinsText;
	public TMP_Text keysText;
	public UIM3TournamentResultPanel tournamentPanel;

	public UIM3TournamentResultPanel GetM3TournamentPanel()
	{
		return tournamentPanel;
	}

	public void SetData(LevelFinishData data, int level)
	{
		levelText.text = level.ToString();
		coinsText.text = "+" + data.coins;
		keysText.text = "+" + data.addKeys;
	}

	public void OnContinueButtonClick()
	{
		CloseWindow();
		HUDController.Instance.LockUpdateProgress(false);
		HUDController.Instance.UpdateCoinsCount();
		HUDController.Instance.UpdateStarsCount();
		LevelLoadController.Instance.EndMatch3Game();
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").PlayTPointsAnim();
	}
}//EndOfclass
