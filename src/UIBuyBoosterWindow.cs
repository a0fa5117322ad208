/*
 * Lets the player choose how many boosters of one type to buy, from 1 to 99, and shows the total
 * coin price. SetData resets the amount and wires the plus and minus buttons. Buy closes with
 * Accepted and the amount in CustomData, and close closes with Denied. Input is locked while the
 * window is open; on close it is unlocked and the button listeners are removed.
 */
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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

  /// <summary>
  /// For example, 3 boosters at 50 coins each give 150.
  /// </summary>
  private int TotalPrice => _currentAmount * _coinsPerBooster;

  public override void OpenWindow()
  {
    base.OpenWindow();
    BringToTheForeground();
    ControlAssistant.Instance.LockInput();
  }

  public UIPopupWindow SetData(BoosterType boosterType, int coins)
  {
    _currBooster = boosterType;
    _currentAmount = 1;
    _coinsPerBooster = coins;
    foreach (Transform child in BoosterContainer)
      Destroy(child.gameObject);
    RectTransform boosterIcon = Instantiate(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + _currBooster.ToString(), string.Empty));
    boosterIcon.SetParent(BoosterContainer, false);
    UpdateTexts();
    // Listeners are added on each SetData and cleared in CloseWindow, which keeps repeated opens
    // from stacking them.
    addB.onClick.AddListener(AddBooster);
    substractB.onClick.AddListener(SubstractBooster);
    return this;
  }

  public void AddBooster()
  {
    _currentAmount = Mathf.Clamp(_currentAmount + 1, 1, 99);
    UpdateTexts();
  }

  public void SubstractBooster()
  {
    _currentAmount = Mathf.Clamp(_currentAmount - 1, 1, 99);
    UpdateTexts();
  }

  public void ButtonBuyAction()
  {
    CloseWindow(new PopupCallbackParameters()
    {
      CallbackType = PopupCallbackType.Accepted,
      CustomData = _currentAmount
    });
  }

  public void ButtonCloseAction()
  {
    CloseWindow(new PopupCallbackParameters()
    {
      CallbackType = PopupCallbackType.Denied
    });
  }

  public override void CloseWindow()
  {
    base.CloseWindow();
    ControlAssistant.Instance.UnlockInput();
    RemoveButsListener();
  }

  private void UpdateTexts()
  {
    CoinsCount.text = TotalPrice.ToString();
    _counterTextElement.text = _currentAmount.ToString();
  }

  public void RefreshCount()
  {
    // Resets the amount to 1 and detaches the plus and minus buttons until SetData wires them
    // again.
    _currentAmount = 1;
    UpdateTexts();
    RemoveButsListener();
  }

  private void RemoveButsListener()
  {
    addB.onClick.RemoveAllListeners();
    substractB.onClick.RemoveAllListeners();
  }
}
