/*
 * Reminder to rate the game, shown on the shared level schedule until the player has ever clicked
 * rate. UpdateReminder counts the showing and records its level, and a click queues the rate popup
 * at highest priority.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class RateUsReminder : ReminderEventItem
{
    public override bool CheckForReminder()
    {
        var storage = StorageController.Instance;

        if (storage.Progress.EverClickRateUs)
        {
            return false;
        }

        int currAttempts = storage.Progress.RateUsAttempts;
        int currLast = storage.Progress.LastLevelWithRateUs;

        return CheckForReminder(ref currAttempts, ref currLast);
    }

    public override void UpdateReminder()
    {
        var storage = StorageController.Instance;

        storage.Progress.RateUsAttempts += 1;
        storage.Progress.LastLevelWithRateUs = storage.Progress.Match3Level;

        storage.SaveAll();
    }

    public override void OnIconClick()
    {
        var gameController = GameController.Instance;

        gameController.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIRateUsPopUp>(
                "RateUs",
                (x) => {
                    x.OpenWindow();
                    // Tells the popup it was opened from this reminder.
                    x.SetData(RateUsLocation.FromPopup);
                },
                GameEventsPriority.Highest
            ));
    }
}
