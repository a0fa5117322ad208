using Assets.Scripts.Core;
using UnityEngine;

public class RateUsReminder : ReminderEventItem
{
    /// <summary>
    /// Never shown again once the player has clicked Rate Us.
    /// </summary>
    public override bool CheckForReminder()
    {
        var progress = StorageController.Instance;

        if (progress.Progress.EverClickRateUs)
        {
            return false;
        }

        // Copied to locals. Persistence happens only in UpdateReminder.
        int currAttempts = progress.Progress.RateUsAttempts;
        int currLast = progress.Progress.LastLevelWithRateUs;

        return CheckForReminder(ref currAttempts, ref currLast);
    }

    public override void UpdateReminder()
    {
        var progress = StorageController.Instance;

        progress.Progress.RateUsAttempts += 1;
        progress.Progress.LastLevelWithRateUs = progress.Progress.Match3Level;

        progress.SaveAll();
    }

    public override void OnIconClick()
    {
        var gameController = GameController.Instance;

        gameController.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIRateUsPopUp>(
                "RateUs",
                (x) => {
                    x.OpenWindow();
                    // SetData runs after OpenWindow, so the popup records that it was opened from
                    // the reminder.
                    x.SetData(RateUsLocation.FromPopup);
                },
                GameEventsPriority.Highest
            ));
    }
}
