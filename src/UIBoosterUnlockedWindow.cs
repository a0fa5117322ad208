/*
 * Shows a popup announcing an unlocked booster. It spawns the booster's icon prefab by booster
 * name and reports tutorial step 0 on show and step 1 on close, under the lower-cased booster
 * name.
 */
using UnityEngine;

public class UIBoosterUnlockedWindow : UIPopupWindow
{
  public RectTransform BoosterContainer;
  private BoosterType _boosterType;
  private RectTransform _boosterIcon;

  public UIPopupWindow SetData(BoosterType boosterType)
  {
    _boosterType = boosterType;
    // The previous icon is destroyed so that reopening for another booster shows only one icon.
    if (_boosterIcon != null)
      Destroy(_boosterIcon.gameObject);
    _boosterIcon = Instantiate(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + boosterType, string.Empty));
    _boosterIcon.SetParent(BoosterContainer, false);
    if (AnalyticsController.HasInstance)
      AnalyticsController.Instance.TutorialSteps.OnCustomEvent(_boosterType.ToString().ToLower(), 0);
    // Returns itself so the caller can chain the popup call.
    return this;
  }

  public void OnContinueButtonClick()
  {
    CloseWindow(new PopupCallbackParameters()
    {
      CallbackType = PopupCallbackType.Accepted
    });
  }

  public override void CloseWindow()
  {
    base.CloseWindow();
    if (!AnalyticsController.HasInstance)
      return;
    AnalyticsController.Instance.TutorialSteps.OnCustomEvent(_boosterType.ToString().ToLower(), 1);
  }
}
