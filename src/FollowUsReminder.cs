/*
 * Reminder to follow the game, shown on the shared level schedule until the player has ever
 * clicked follow. UpdateReminder counts the showing and records its level in saved progress, and a
 * click queues the follow popup at highest priority.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class FollowUsReminder : ReminderEventItem
{
    public override bool CheckForReminder()
    {
        var storage = StorageController.Instance;

        // Once clicked, it is never offered again.
        if (storage.Progress.EverClickFollowUs)
        {
            return false;
        }

        int currAttempts = storage.Progress.FollowUsAttempts;
        int currLast = storage.Progress.LastLevelWithFollowUs;

        return CheckForReminder(ref currAttempts, ref currLast);
    }

    public override void UpdateReminder()
    {
        var storage = StorageController.Instance;

        storage.Progress.FollowUsAttempts += 1;
        storage.Progress.LastLevelWithFollowUs = storage.Progress.Match3Level;

        storage.SaveAll();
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
