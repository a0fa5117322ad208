using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Purchase dialog; quantity ranges from 1 to 99 and the price is quantity times the unit price, so
/// 3 boosters at 50 coins cost 150.
/// </summary>
public class UIBuyBoosterWindow : UIPopupWindow
{
  public RectTransform BoosterContainer;
  public TMP_Text CoinsCount;
  public Button addB;
  public Button substractB;
  [SerializeField]
  private TMP_Text _counterTextElement;
  private BoosterType _currBooster;
  private int _currentAmount;
  private int _coinsPerBooster;

  private int TotalPrice => this._currentAmount * this._coinsPerBooster;

  public override void OpenWindow()
  {
    base.OpenWindow();
    this.BringToTheForeground();
    // Game input stays locked while the dialog is open; CloseWindow unlocks it again.
    MonoSingleton<ControlAssistant>.Instance.LockInput();
  }

  public UIPopupWindow SetData(BoosterType boosterType, int coins)
  {
    this._currBooster = boosterType;
    this._currentAmount = 1;
    this._coinsPerBooster = coins;
    foreach (Transform transform in this.BoosterContainer)
      Object.Destroy((Object) transform.gameObject);
    RectTransform boosterIcon = Object.Instantiate<RectTransform>(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + this._currBooster.ToString(), string.Empty));
    boosterIcon.SetParent((Transform) this.BoosterContainer, false);
    this.UpdateTexts();
    // Listeners are added on every SetData and removed on close or refresh, so without that
    // removal one click would step the quantity several times.
    this.addB.onClick.AddListener(new UnityEngine.Events.UnityAction(this.AddBooster));
    this.substractB.onClick.AddListener(new UnityEngine.Events.UnityAction(this.SubstractBooster));
    return (UIPopupWindow) this;
  }

  public void AddBooster()
  {
    this._currentAmount = Mathf.Clamp(this._currentAmount + 1, 1, 99);
    this.UpdateTexts();
  }

  public void SubstractBooster()
  {
    this._currentAmount = Mathf.Clamp(this._currentAmount - 1, 1, 99);
    this.UpdateTexts();
  }

  /// <summary>
  /// The quantity travels in CustomData; the caller casts it back to int.
  /// </summary>
  public void ButtonBuyAction()
  {
    this.CloseWindow(new PopupCallbackParameters()
    {
      CallbackType = PopupCallbackType.Accepted,
      CustomData = (object) this._currentAmount
    });
  }

  public void ButtonCloseAction()
  {
    this.CloseWindow(new PopupCallbackParameters()
    {
      CallbackType = PopupCallbackType.Denied
    });
  }

  public override void CloseWindow()
  {
    base.CloseWindow();
    MonoSingleton<ControlAssistant>.Instance.UnlockInput();
    this.RemoveButsListener();
  }

  private void UpdateTexts()
  {
    this.CoinsCount.text = this.TotalPrice.ToString();
    this._counterTextElement.text = this._currentAmount.ToString();
  }

  /// <summary>
  /// Also clears the button listeners, so SetData must be called again before plus and minus work.
  /// </summary>
  public void RefreshCount()
  {
    this._currentAmount = 1;
    this.UpdateTexts();
    this.RemoveButsListener();
  }

  private void RemoveButsListener()
  {
    this.addB.onClick.RemoveAllListeners();
    this.substractB.onClick.RemoveAllListeners();
  }
}
