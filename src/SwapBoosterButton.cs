/*
 * Handles clicks on the swap booster button and keeps its look in sync with the game state. A
 * click on a locked booster shows the level it unlocks at. Otherwise an empty stock opens a
 * purchase window, a selected booster is deselected, and an unselected one is selected in place of
 * the broom, with the input handler visitor swapped to match. Refresh pushes count and selection
 * to the button and toggles the BoosterSwap component, the pause button and the slot blur.
 */
using Core.InputModule.GameHandlers;
using Match3Engine;
using System;
using UnityEngine;

public class SwapBoosterButton : BoosterButton
{
  private void Start() => Refresh();

  public void OnButtonClickAction()
  {
    if (GameController.Instance.IsBoosterLocked(BoosterType.Swap))
    {
      HUDController.Instance.availPopUp.SetData(ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(BoosterType.Swap), "AvailableFrom");
      HUDController.Instance.availPopUp.OpenWindow();
    }
    else
    {
      // _locked is checked only after the lock popup branch, so a booster locked by level still
      // shows its unlock level.
      if (_locked)
        return;
      AudioManager.Instance.PlayDefaultUISound(AudioClipType.DefaultClick);
      if (!GameController.HasInstance)
        return;
      if (GameController.Instance.GetBoosterCount(BoosterType.Swap) <= 0)
      {
        UIBuyBoosterWindow window = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
        window.SetData(BoosterType.Swap, ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Swap));
        window.OpenPopup(par =>
        {
          // An accepted purchase carries the chosen amount in CustomData; when buying fails, the
          // bank popup is offered for the same amount.
          if (par.CallbackType == PopupCallbackType.Accepted && !GameController.Instance.TryBuyBoosters(BoosterType.Swap, (int) par.CustomData, true))
            ShowBankPopup((int) par.CustomData);
          Refresh();
        });
      }
      else if (GameController.Instance.IsBoosterSelected(BoosterType.Swap))
      {
        GameController.Instance.DeselectBooster(BoosterType.Swap);
        ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
      }
      else
      {
        GameController.Instance.SelectBooster(BoosterType.Swap);
        // Swap and broom can't both stay selected.
        ControlAssistant.Instance.SetVisitor(SwapBoosterHandlerVisitor.GetInstance());
        if (GameController.Instance.IsBoosterSelected(BoosterType.Broom))
          GameController.Instance.DeselectBooster(BoosterType.Broom);
      }
      HUDController.Instance.RefreshBoosterButtons();
    }
  }

  private void ShowBankPopup(int amount)
  {
    UIBankPopup window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
    window.OpenPopup(x =>
    {
      // The bank popup retries the same purchase when it closes, whatever its result.
      if (GameController.Instance)
      {
        if (GameController.Instance.TryBuyBoosters(BoosterType.Swap, amount, true))
          Refresh();
      }
    });
    window.BringToTheForeground();
    window.SetSource(AnalyticsUtils.GetLevelSourceTypeId(), "booster_swap", AnalyticsUtils.GetChallengeId());
    window.HideHUDAndShowOnClose();
  }

  public void Refresh()
  {
    if (!GameController.HasInstance || GameController.Instance.IsBoosterLocked(BoosterType.Swap))
      return;
    int boosterCount = GameController.Instance.GetBoosterCount(BoosterType.Swap);
    bool active = GameController.Instance.IsBoosterSelected(BoosterType.Swap);
    uiButton.SetState(boosterCount, active);
    if (active)
    {
      BoosterSwap boosterSwap = SessionAssistant.Instance.GetComponent<BoosterSwap>();
      if (boosterSwap)
        boosterSwap.enabled = true;
      HUDController.Instance.DisablePauseButton();
      HUDController.Instance.BlurSlots();
    }
    else
    {
      BoosterSwap boosterSwap = SessionAssistant.Instance.GetComponent<BoosterSwap>();
      if (boosterSwap)
        boosterSwap.enabled = false;
      // With broom selected, the pause button and slot blur are left to the broom's state.
      if (GameController.Instance.IsBoosterSelected(BoosterType.Broom))
        return;
      // Pause is re-enabled only when FUEController.fueInProgress is null.
      if (FUEController.fueInProgress == null)
        HUDController.Instance.EnablePauseButton();
      HUDController.Instance.UnblurSlots();
    }
  }
}
