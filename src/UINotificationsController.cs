/*
 * Holds the notifiers keyed by Key and decides what each badge shows. A badge whose key matches a
 * notifier follows that notifier's availability. A badge whose key matches none lights if any
 * notifier naming it as ParentKey is available. Viewing or toggling a notifier sends a
 * UINotificationsUpdated event to the active windows so they can refresh. Init must run before the
 * other methods, because _notifiers stays null until then.
 */
using Assets.Scripts.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UINotificationsController : IGameUnit
{
	private Dictionary<string, Notifier> _notifiers;

	/// <summary>
	/// One event-args instance is reused for every broadcast.
	/// </summary>
	private UIEventsArgs _cachedEventArgs = new UIEventsArgs
	{
		eventType = UIEventType.UINotificationsUpdated
	};

	public void Init()
	{
		UINotificationLoader loader = new UINotificationLoader();
		// ToDictionary throws on a duplicate key.
		_notifiers = loader.LoadUINotifications().ToDictionary((Notifier x) => x.Key);
		NotifyWindows();
	}

	public void UpdateNotifier(UINotification uiNotification)
	{
		// A direct match takes priority: if the key is found but unavailable, children are not
		// checked and the badge is hidden.
		if (_notifiers.TryGetValue(uiNotification.Key, out var notifier))
		{
			if (notifier.IsAvailable(StorageController.Instance.SavesData))
			{
				uiNotification.Activate(activate: true, notifier.Value);
				return;
			}
		}
		else if (_notifiers.Values.Where((Notifier x) => x.ParentKey == uiNotification.Key).Any((Notifier x) => x.IsAvailable(StorageController.Instance.SavesData)))
		{
			// Parent badges pass 0, which UINotification shows as "!" rather than as a count.
			uiNotification.Activate(activate: true, 0);
			return;
		}
		uiNotification.Activate(activate: false);
	}

	public void ViewNotifier(UINotification uiNotification)
	{
		if (_notifiers.TryGetValue(uiNotification.Key, out var notifier))
		{
			notifier.SetViewed(value: true, StorageController.Instance.SavesData);
			uiNotification.Activate(activate: false);
		}
		// The broadcast runs even when the key is unknown, so parent badges also get a chance to
		// recompute.
		NotifyWindows();
	}

	public void SetViewedNotifier(string key, bool value)
	{
		if (_notifiers.TryGetValue(key, out var notifier))
		{
			notifier.SetViewed(value, StorageController.Instance.SavesData);
		}
		NotifyWindows();
	}

	private void NotifyWindows()
	{
		if (UIMainController.HasInstance())
		{
			UIMainController.Instance.NotifyActiveWindows(_cachedEventArgs);
		}
	}

	public void OnGameReset()
	{
	}

	public void OnGameStart()
	{
	}

	public void OnLevelChanged(string levelName)
	{
		// Only loading GardenScene resets viewed state; other levels leave it as it is.
		if (!"GardenScene".Equals(levelName))
		{
			return;
		}
		foreach (Notifier notifier in _notifiers.Values)
		{
			if (notifier.ShoudlClearViewedOnSceneLoad())
			{
				notifier.SetViewed(value: false, StorageController.Instance.SavesData);
			}
		}
	}

	public void OnGameEvent(GameEventArgs args)
	{
	}
}
