/*
 * Handles the hammer booster button, which maps to BoosterType.Broom. A click first checks the
 * level lock and the base _locked flag, then either opens a buy flow when none are owned or
 * toggles selection, switching the input visitor between the hammer handler and the default one.
 * Refresh mirrors the selection onto the HUD: locking swaps, disabling pause and blurring the
 * board while the hammer is selected, and undoing that only when Swap is not also selected.
 */
using Core.InputModule.GameHandlers;
using Match3Engine;
using UnityEngine;

public class HammerBoosterButton : BoosterButton
{
    void Start()
    {
        Refresh();
    }

    public void OnButtonClickAction()
    {
        // A level-locked booster opens the availability popup with the minimum level from game
        // settings instead of acting.
        if (GameController.Instance.IsBoosterLocked(BoosterType.Broom))
        {
            HUDController.Instance.availPopUp.SetData(ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(BoosterType.Broom), "AvailableFrom");
            HUDController.Instance.availPopUp.OpenWindow();
            return;
        }

        if (_locked) return;

        AudioManager.Instance.PlayDefaultUISound(AudioClipType.DefaultClick);

        if (GameController.HasInstance)
        {
            // With zero or fewer owned, the buy window opens; an accepted purchase uses the amount
            // in CustomData, and if buying fails the bank popup is offered. The button is redrawn
            // however the window closes.
            if (GameController.Instance.GetBoosterCount(BoosterType.Broom) <= 0)
            {
                var window = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
                window.SetData(BoosterType.Broom, ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Broom));
                window.OpenPopup((par) =>
                {
                    if (par.CallbackType == PopupCallbackType.Accepted)
                    {
                        if (!GameController.Instance.TryBuyBoosters(BoosterType.Broom, (int)par.CustomData, true))
                            ShowBankPopup((int)par.CustomData);
                    }

                    Refresh();
                });
                return;
            }

            if (GameController.Instance.IsBoosterSelected(BoosterType.Broom))
            {
                GameController.Instance.DeselectBooster(BoosterType.Broom);
                ControlAssistant.Instance.SetVisitor(DefaultHandlerVisitor.GetInstance());
            }
            else
            {
                GameController.Instance.SelectBooster(BoosterType.Broom);
                ControlAssistant.Instance.SetVisitor(HammerHandlerVisitor.GetInstance());

                // Selecting the hammer also drops a selected Swap booster, so at most one of the
                // two stays selected after this click.
                if (GameController.Instance.IsBoosterSelected(BoosterType.Swap))
                {
                    GameController.Instance.DeselectBooster(BoosterType.Swap);
                }
            }

            HUDController.Instance.RefreshBoosterButtons();
        }
    }

    private void ShowBankPopup(int amount)
    {
        var window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
        window.OpenPopup((x) =>
        {
            // After the bank popup closes the purchase is retried once; the button is redrawn only
            // if it succeeds.
            if (GameController.Instance && GameController.Instance.TryBuyBoosters(BoosterType.Broom, amount, true))
            {
                Refresh();
            }
        });
        window.BringToTheForeground();
        window.SetSource(AnalyticsUtils.GetLevelSourceTypeId(), "booster_hammer", AnalyticsUtils.GetChallengeId());
        window.HideHUDAndShowOnClose();
    }

    public void Refresh()
    {
        if (GameController.HasInstance)
        {
            var count = GameController.Instance.GetBoosterCount(BoosterType.Broom);
            var selected = GameController.Instance.IsBoosterSelected(BoosterType.Broom);
            uiButton.SetState(count, selected);

            if (selected)
            {
                ControlAssistant.Instance.LockSwap();
                HUDController.Instance.DisablePauseButton();
                HUDController.Instance.BlurSlots();
            }
            else
            {
                ControlAssistant.Instance.UnlockSwap();
                // Pause is re-enabled only when no FUE is running, while the unblur happens
                // regardless of FUE.
                if (!GameController.Instance.IsBoosterSelected(BoosterType.Swap)) //if Swap are selected then Blur and Pause Button will be disabled
                {
                    if (FUEController.fueInProgress == null)
                    {
                        HUDController.Instance.EnablePauseButton();
                    }

                    HUDController.Instance.UnblurSlots();
                }
            }
        }
        else
        {
            // With no GameController the button is shown as zero owned and not selected.
            uiButton.SetState(0, false);
        }
    }
}
