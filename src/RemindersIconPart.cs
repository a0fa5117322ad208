/*
 * Icon part that, after each completed level, picks one reminder to offer and forwards the icon
 * click to it.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class RemindersIconPart : IconPart
{
    [SerializeField]
    private ReminderEventItem[] _reminders;

    private ReminderEventItem _currentReminder;

    public ReminderEventItem GetCurrentReminder()
    {
        return _currentReminder;
    }

    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);

        switch (args.eventType)
        {
            case GameEventType.LevelCompleted:
                CheckReminders();
                break;
        }
    }

    public override void OnIconClick()
    {
        if (_currentReminder == null)
        {
            return;
        }

        _currentReminder.OnIconClick();
        // Cleared after use so a second click does nothing until another reminder is picked.
        _currentReminder = null;
    }

    public void CheckReminders()
    {
        // Array order is priority: the first passing reminder is picked and recorded; if none
        // passes, the previous choice stays.
        for (int i = 0; i < _reminders.Length; ++i)
        {
            if (_reminders[i].CheckForReminder())
            {
                _currentReminder = _reminders[i];
                _currentReminder.UpdateReminder();
                return;
            }
        }
    }
}
