using UnityEngine;

/// <summary>
/// Unlock notice; sends a tutorial step 0 when it is set up and step 1 when it closes, keyed by the
/// lowercase booster name.
/// </summary>
public class UIBoosterUnlockedWindow : UIPopupWindow
{
  public RectTransform BoosterContainer;
  private BoosterType _boosterType;
  private RectTransform _boosterIcon;

  public UIPopupWindow SetData(BoosterType boosterType)
  {
    this._boosterType = boosterType;
    // Any icon left from an earlier call is destroyed so only one is ever shown.
    if ((Object) this._boosterIcon != (Object) null)
      Object.Destroy((Object) this._boosterIcon.gameObject);
    this._boosterIcon = Object.Instantiate<RectTransform>(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + (object) boosterType, string.Empty));
    this._boosterIcon.SetParent((Transform) this.BoosterContainer, false);
    if (MonoSingleton<AnalyticsController>.HasInstance)
      MonoSingleton<AnalyticsController>.Instance.TutorialSteps.OnCustomEvent(this._boosterType.ToString().ToLower(), 0);
    return (UIPopupWindow) this;
  }

  public void OnContinueButtonClick()
  {
    this.CloseWindow(new PopupCallbackParameters()
    {
      CallbackType = PopupCallbackType.Accepted
    });
  }

  public override void CloseWindow()
  {
    base.CloseWindow();
    if (!MonoSingleton<AnalyticsController>.HasInstance)
      return;
    MonoSingleton<AnalyticsController>.Instance.TutorialSteps.OnCustomEvent(this._boosterType.ToString().ToLower(), 1);
  }
}
