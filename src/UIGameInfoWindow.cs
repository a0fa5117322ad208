using Match3Engine;
using TMPro;
using UnityEngine;

/// <summary>
/// Info popup that shows localized text and can optionally start special levels.
/// </summary>
public class UIGameInfoWindow : UIPopupWindow
{
  public RectTransform textPanel;
  public TMP_Text textElement;
  public GameObject match3B;

  public void SetData(string localizationTextKey, bool activateM3B)
  {
    this.match3B.SetActive(activateM3B);
    this.textPanel.gameObject.SetActive(true);
    this.textElement.text = Language.Get(localizationTextKey, "Match3");
  }

  public void HideTextBox() => this.textPanel.gameObject.SetActive(false);

  /// <summary>
  /// Queues an infinity-mode sequence with no fixed level ids, closes the window, then starts
  /// match-3.
  /// </summary>
  public void PlaySpecialLevels()
  {
    MonoSingleton<LevelLoadController>.Instance.SetLevelSequence(LevelSequenceMod.InfinityMode, new int[0], 0, null);
    this.CloseWindow();
    MonoSingleton<SceneLoader>.Instance.TryStartMatch3();
  }
}
