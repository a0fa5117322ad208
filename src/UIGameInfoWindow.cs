/*
 * Shows a localized info text in a popup, optionally with a match-3 button that starts infinity
 * mode.
 */
using Match3Engine;
using TMPro;
using UnityEngine;

public class UIGameInfoWindow : UIPopupWindow
{
  public RectTransform textPanel;
  public TMP_Text textElement;
  public GameObject match3B;

  public void SetData(string localizationTextKey, bool activateM3B)
  {
    match3B.SetActive(activateM3B);
    textPanel.gameObject.SetActive(true);
    textElement.text = Language.Get(localizationTextKey, "Match3");
  }

  public void HideTextBox() => textPanel.gameObject.SetActive(false);

  public void PlaySpecialLevels()
  {
    // Infinity mode is set with an empty level list before the window closes and the match-3 scene
    // loads.
    LevelLoadController.Instance.SetLevelSequence(LevelSequenceMod.InfinityMode, new int[0], 0, null);
    CloseWindow();
    SceneLoader.Instance.TryStartMatch3();
  }
}
