/*
 * Reminder that offers Facebook sign-in while the player is not logged in and not on WebGL. Its
 * counters live in stored progress: CheckForReminder reads them through copies, UpdateReminder
 * advances and saves them, and a click queues the sign-in window at highest priority.
 */
using Assets.Scripts.Core;
using Facebook.Unity;
using UnityEngine;

public class FacebookSignInReminder : ReminderEventItem
{
    public override bool CheckForReminder()
    {
        var social = SocialController.Instance;

        if (social.FriendsPlatform.IsLoggedIn())
        {
            return false;
        }

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            return false;
        }
        
        var gameSettings = ResourceManager.GetGameSettings();
        var progress = StorageController.Instance.Progress;

        int currAttempts = progress.FacebookReminderAttemtsCount;
        int currLast = progress.LastLevelWithFacebookReminder;

        // The shared check only sees copies, so stored progress changes only in UpdateReminder.
        return CheckForReminder(ref currAttempts, ref currLast);
    }

    public override void UpdateReminder()
    {
        var storage = StorageController.Instance;

        // Records the current level so the same level never shows the reminder twice.
        storage.Progress.LastLevelWithFacebookReminder = StorageController.Instance.Progress.Match3Level;
        storage.Progress.FacebookReminderAttemtsCount += 1;

        storage.SaveAll();
    }

    public override void OnIconClick()
    {
        var gameController = GameController.Instance;

        gameController.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIBaseWindow>(
                "FacebookSignIn",
                (x) => { x.OpenWindow(true); },
                GameEventsPriority.Highest
            ));
    }
}
