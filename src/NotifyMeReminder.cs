/*
 * Reminder asking the player to enable push notifications, shown whenever remote notifications
 * still need configuration and the level has reached the minimum; a click queues the ask popup and
 * passes its result to RemoteNotifications.
 */
using Assets.Scripts.Core;

public class NotifyMeReminder : ReminderEventItem
{
    public override bool CheckForReminder()
    {
        if (!RemoteNotifications.Instance.IsConfigurationRequired())
        {
            return false;
        }

        int level = StorageController.Instance.Progress.Match3Level;
        return level >= _minLevel;
    }

    /// <summary>
    /// Keeps no attempt or level record, so the check can pass again after every level.
    /// </summary>
    public override void UpdateReminder()
    {
        
    }

    public override void OnIconClick()
    {
        var gameController = GameController.Instance;

        gameController.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UISimplePopupWindow>(
            "AskForPushes",
            (x) =>
            {
                x.OpenPopup(OnPushesPopupCallback);
            },
            GameEventsPriority.Highest));
    }

    void OnPushesPopupCallback(PopupCallbackParameters parameters)
    {
        RemoteNotifications.Instance.OnPushesPopupCallback(parameters);
    }
}
