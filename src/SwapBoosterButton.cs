using Core.InputModule.GameHandlers;
using Match3Engine;
using System;
using UnityEngine;

/// <summary>
/// Toolbar button for the swap booster: opens an unlock notice while locked, a buy dialog when the
/// count is zero, and otherwise toggles selection.
/// </summary>
public class SwapBoosterButton : BoosterButton
{
  private void Start() => this.Refresh();

  public void OnButtonClickAction()
  {
    if (MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Swap))
    {
      MonoSingleton<HUDController>.Instance.availPopUp.SetData(ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(BoosterType.Swap), "AvailableFrom");
      MonoSingleton<HUDController>.Instance.availPopUp.OpenWindow();
    }
    else
    {
      // Checked after the level-lock branch, so a locked booster still shows its unlock level even
      // when the button itself is blocked.
      if (this._locked)
        return;
      MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.DefaultClick);
      if (!MonoSingleton<GameController>.HasInstance)
        return;
      // With no boosters left, a click opens the purchase flow instead of selecting.
      if (MonoSingleton<GameController>.Instance.GetBoosterCount(BoosterType.Swap) <= 0)
      {
        UIBuyBoosterWindow window = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
        window.SetData(BoosterType.Swap, ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Swap));
        window.OpenPopup((Action<PopupCallbackParameters>) (par =>
        {
          // CustomData carries the chosen quantity from the buy dialog; a failed purchase sends
          // the player to the bank with that same quantity.
          if (par.CallbackType == PopupCallbackType.Accepted && !MonoSingleton<GameController>.Instance.TryBuyBoosters(BoosterType.Swap, (int) par.CustomData, true))
            this.ShowBankPopup((int) par.CustomData);
          // Runs on both accept and deny, so the counter always matches the stored count after the
          // dialog closes.
          this.Refresh();
        }));
      }
      else if (MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Swap))
      {
        MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Swap);
        MonoSingleton<ControlAssistant>.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
      }
      else
      {
        // Swap and broom are mutually exclusive: selecting swap clears a selected broom so only
        // one input handler stays active.
        MonoSingleton<GameController>.Instance.SelectBooster(BoosterType.Swap);
        MonoSingleton<ControlAssistant>.Instance.SetVisitor(SwapBoosterHandlerVisitor.GetInstance());
        if (MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Broom))
          MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Broom);
      }
      MonoSingleton<HUDController>.Instance.RefreshBoosterButtons();
    }
  }

  /// <summary>
  /// After a bank purchase the same amount is retried; the instance check covers the controller
  /// being gone by the time the bank closes.
  /// </summary>
  private void ShowBankPopup(int amount)
  {
    UIBankPopup window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
    window.OpenPopup((Action<PopupCallbackParameters>) (x =>
    {
      if ((bool) (UnityEngine.Object) MonoSingleton<GameController>.Instance)
      {
        if (MonoSingleton<GameController>.Instance.TryBuyBoosters(BoosterType.Swap, amount, true))
          this.Refresh();
      }
    }));
    window.BringToTheForeground();
    window.SetSource(AnalyticsUtils.GetLevelSourceTypeId(), "booster_swap", AnalyticsUtils.GetChallengeId());
    window.HideHUDAndShowOnClose();
  }

  /// <summary>
  /// Also toggles the BoosterSwap component, the pause button and slot blur to match the selection
  /// state.
  /// </summary>
  public void Refresh()
  {
    if (!MonoSingleton<GameController>.HasInstance || MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Swap))
      return;
    int boosterCount = MonoSingleton<GameController>.Instance.GetBoosterCount(BoosterType.Swap);
    bool active = MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Swap);
    this.uiButton.SetState(boosterCount, active);
    if (active)
    {
      BoosterSwap component1 = ((Component) MonoSingleton<SessionAssistant>.Instance).GetComponent<BoosterSwap>();
      if ((bool) (UnityEngine.Object) component1)
        component1.enabled = true;
      MonoSingleton<HUDController>.Instance.DisablePauseButton();
      MonoSingleton<HUDController>.Instance.BlurSlots();
    }
    else
    {
      BoosterSwap component2 = ((Component) MonoSingleton<SessionAssistant>.Instance).GetComponent<BoosterSwap>();
      if ((bool) (UnityEngine.Object) component2)
        component2.enabled = false;
      // A selected broom still owns the pause lock and blur, so they are left untouched here.
      if (MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Broom))
        return;
      // The pause button stays disabled while a tutorial is running.
      if ((UnityEngine.Object) FUEController.fueInProgress == (UnityEngine.Object) null)
        MonoSingleton<HUDController>.Instance.EnablePauseButton();
      MonoSingleton<HUDController>.Instance.UnblurSlots();
    }
  }
}
