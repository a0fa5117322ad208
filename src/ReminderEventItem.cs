/*
 * Base for reminders chosen after levels: subclasses supply the check, the record step and the
 * click, and share one level schedule.
 */
using Assets.Scripts.Core;
using UnityEngine;

public abstract class ReminderEventItem : SpecialEventItem
{
    [SerializeField]
    protected int _minLevel;
    [SerializeField]
    private int _maxAttempts;
    [SerializeField]
    private int _levelsBetween;

    public abstract bool CheckForReminder();

    public abstract void UpdateReminder();

    public abstract void OnIconClick();

    protected bool CheckForReminder(ref int attempts, ref int lastLevel)
    {
        var storage = StorageController.Instance;

        int level = storage.Progress.Match3Level;

        if (level == lastLevel)
        {
            return false;
        }

        // Shows exactly at _minLevel, or above it once the gap has passed: with minimum 5, gap 3
        // and last shown at 5, level 8 passes and level 7 does not.
        if (level == _minLevel ||
            (level > _minLevel &&
            level >= (lastLevel + _levelsBetween))) // for now let shows every N levels
        {
            // A cap of 0 means unlimited attempts.
            if (_maxAttempts != 0 && _maxAttempts <= attempts)
            {
                return false;
            }

            lastLevel = level;
            attempts = attempts + 1;

            return true;
        }

        return false;
    }
}
