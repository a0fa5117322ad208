/*
 * A notifier whose viewed state lives in the saved progress flags rather than in memory. Marking
 * it viewed removes its flags, and marking it unviewed adds them back; it is available only while
 * its flags are set.
 */
using System;

public class FlagNotifier : Notifier
{
	private UINotificationsFlags _flags;

	public FlagNotifier(string key, UINotificationsFlags flags, string parentKey = null, Predicate<SavesData> availablePredicate = null)
		: base(key, parentKey, availablePredicate)
	{
		_flags = flags;
	}

	public override void SetViewed(bool value, SavesData savesData)
	{
		if (value)
		{
			savesData.Progress.RemoveUINotificationflags(_flags);
		}
		else
		{
			savesData.Progress.AddUInotificationFlags(_flags);
		}
	}

	public override bool IsAvailable(SavesData savesData)
	{
		// The flag check runs before the predicate, so cleared flags hide the notifier whatever
		// AvailablePredicate returns.
		if (!savesData.Progress.CheckUINotificationFlags(_flags))
		{
			return false;
		}
		if (AvailablePredicate != null && !AvailablePredicate(savesData))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returning false stops UINotificationsController.OnLevelChanged from adding the flags back
	/// when GardenScene loads.
	/// </summary>
	public override bool ShoudlClearViewedOnSceneLoad()
	{
		return false;
	}
}
