using Assets.Scripts.Core;
using UnityEngine;

public class FollowUsReminder : ReminderEventItem
{
    /// <summary>
    /// Never shown again once the player has clicked Follow Us.
    /// </summary>
    public override bool CheckForReminder()
    {
        var progress = StorageController.Instance;

        if (progress.Progress.EverClickFollowUs)
        {
            return false;
        }

        // Copied to locals. Persistence happens only in UpdateReminder.
        int currAttempts = progress.Progress.FollowUsAttempts;
        int currLast = progress.Progress.LastLevelWithFollowUs;

        return CheckForReminder(ref currAttempts, ref currLast);
    }

    /// <summary>
    /// Counts the attempt and stores the level it was shown at, then saves progress.
    /// </summary>
    public override void UpdateReminder()
    {
        var progress = StorageController.Instance;

        progress.Progress.FollowUsAttempts += 1;
        progress.Progress.LastLevelWithFollowUs = progress.Progress.Match3Level;

        progress.SaveAll();
    }

    public override void OnIconClick()
    {
        var gameController = GameController.Instance;

        gameController.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIBaseWindow>(
                "FollowUs",
                (x) => { x.OpenWindow(); },
                GameEventsPriority.Highest
            ));
    }
}
