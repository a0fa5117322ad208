/*
 * Owns the special events. At construction it loads the settings asset, initializes each
 * configured event and keeps the events in order. Game events drive it: ProgressLoaded applies
 * saved data and schedules a server settings request for the next location-asset load, and
 * SaveProgress writes event state back. After that, every game event goes to each available event,
 * which is started first. UpdateEvents ends any event whose end has been reached and notifies game
 * and UI listeners; it runs after server settings arrive and whenever a part such as the level
 * reward asks for it.
 */
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Core;

using UnityEngine;

public class SpecialEventsController : IGameUnit
{
    private SpecialEventSettings _settings;

    private List<EventItem> _events;

    /// <summary>
    /// Created once and reused for every update notification.
    /// </summary>
    private GameEventArgs _specialEventsArgs = new GameEventArgs { eventType = GameEventType.SpecialEventsUpdated };
    private UIEventsArgs _uiSpecialEventsArgs = new UIEventsArgs { eventType = UIEventType.SpecialEventsUpdated };

    public SpecialEventsController()
    {
        _settings = AssetBundlesLoader.Instance.GetBundleAssetByName<SpecialEventSettings>("settings", "SpecialEventSettings", true);
        _events = new List<EventItem>();

        for (int i = 0; i < _settings.items.Count; i++)
        {
            var eventItem = _settings.items[i];
            eventItem.Init();
            _events.Add(eventItem);
        }
    }

    public void OnGameEvent(GameEventArgs args)
    {
        switch (args.eventType)
        {
            case GameEventType.ProgressLoaded:
                // LoadEvents runs first, so each event already has its save data when the game
                // event is forwarded below.
                LoadEvents();
                LoadSettingsFromServer();
                break;
            case GameEventType.SaveProgress:
                SaveEvents();
                break;
        }

        for (int i = 0; i < _events.Count; i++)
        {
            var ev = _events[i];
            // Events that are not available get no game events at all, including SaveProgress. An
            // available event is started before it hears them.
            if (ev.IsAvailable())
            {
                ev.StartEvent();
                ev.OnGameEvent(args);
            }
        }
    }

    public void OnGameReset() { }

    public void OnGameStart() { }

    public void OnLevelChanged(string levelName) { }

    /// <summary>
    /// Lazily yields at most one part per event and skips events that lack that part type.
    /// </summary>
    public IEnumerable<T> GetParts<T>() where T: EventPart
    {
        for(int i = 0; i < _events.Count; i++)
        {
            EventItem ev = _events[i];
            var part = ev.GetPart<T>();
            if (part != null)
                yield return part;
        }
    }

    public void UpdateEvents()
    {
        for (int i = 0; i < _events.Count; i++)
        {
            var ev = _events[i];
            // This only ends events; the notifications below fire even when nothing has ended.
            if (ev.IsEventEnd())
            {
                ev.EndEvent();
            }
        }

        GameController.Instance.RaiseEvent(_specialEventsArgs);
        UIMainController.Instance.NotifyActiveWindows(_uiSpecialEventsArgs);
    }

    /// <summary>
    /// Returns the first event whose window part accepts the parameters and opens its window; later
    /// events are not tried.
    /// </summary>
    public WindowEventPart TryShowSpecialEventWindow(UISpecialEventParams parameters)
    {
        for (int i = 0; i < _events.Count; i++)
        {
            var ev = _events[i];
            var part = ev.GetPart<WindowEventPart>();

            if (part != null && part.TestWindow(parameters))
            {
                return part;
            }
        }

        return null;
    }

    private void LoadEvents()
    {
        var specialEventsData = StorageController.Instance.SavesData.SpecialEvents;
        specialEventsData.FixNullElements();

        //Load save data to .. current events
        for (int i = 0; i < _events.Count; i++)
        {
            var ev = _events[i];
            ev.ApplyData(specialEventsData);
        }
    }

    private void SaveEvents()
    {
        var specialEventsData = StorageController.Instance.SavesData.SpecialEvents;
        for (int i = 0; i < _events.Count; i++)
        {
            var ev = _events[i];
            ev.UpdateData(specialEventsData);
        }
    }

    private void LoadSettingsFromServer()
    {
        // Subscribes instead of requesting now, so the request waits until location assets load.
        GameController.Instance.OnLocationAssetsLoad += LoadSettingsFromServerByEvent;
    }

    private void LoadSettingsFromServerByEvent()
    {
        GameServer.Instance.SpecialEvents.GetSpecialEvents(OnGotSpecialEvents);

        // Unsubscribes itself, so the request is sent once for each subscription.
        GameController.Instance.OnLocationAssetsLoad -= LoadSettingsFromServerByEvent;
    }

    private void OnGotSpecialEvents(SpecialEventDTO[] specialEvents)
    {
        if (specialEvents == null) return;

        for (int i = 0; i < specialEvents.Length; i++)
        {
            SpecialEventDTO specialEvent = specialEvents[i];
            // A server entry with no matching local event is ignored; a null server id throws in
            // Equals.
            var ev = _events.FirstOrDefault(x => specialEvent.id.Equals(x.id));
            if (ev != null)
            {
                ev.LoadServerSettings(specialEvent);
            }
        }

        // Runs even when no entry matched, so listeners still hear an update.
        UpdateEvents();
    }
}
