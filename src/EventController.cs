/*
 * Keeps the dictionary of live special events by id and drives their lifecycle. Construction runs
 * Init, which loads the settings asset, starts any events already held and asks the server for the
 * event list; the reply adds the matching settings items and starts them. UpdateEvents is then
 * called repeatedly to end, update or start each event, and Clear followed by Restart rebuilds
 * everything from the settings and the server.
 */
using Assets.Scripts.Server;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class EventController
{
    protected SpecialEventSettings m_Settings;
    protected bool m_ReInit;
    protected Dictionary<string, EventItem> m_Events = new Dictionary<string, EventItem>();

    public Dictionary<string, EventItem> Events { get { return m_Events; } }

    public EventController()
    {
        Init();
    }

    public void Init()
    {
        m_Settings = AssetBundlesLoader.Instance.GetBundleAssetByName<SpecialEventSettings>("settings", "SpecialEventSettings");

        // Starts only events already in the dictionary, which is empty when called from the
        // constructor or after Clear.
        Load();

        Server.Instance.GetEvents(OnGotSpecialEvents);
    }

    public void OnGotSpecialEvents(bool success, string resp)
    {
        if (success)
        {
            AddEventByJson(resp);
            StartEvents();
        }
    }

    private void Load()
    {
        StartEvents();
    }

    private void AddEventByJson(string resp)
    {
        JSONArray items = JSONNode.Parse(resp)["data"] as JSONArray;

        for (int i = 0; i < items.Count; ++i)
        {
            JSONNode item = items[i];

            string id = item["id"];

            EventItem eventItem;

            // An id already held keeps its existing item, so a repeated reply neither adds nor
            // resets it.
            if (m_Events.TryGetValue(id, out eventItem))
                continue;

            if (m_Settings.TryGetItem(id, out eventItem))
            {
                // Items already past their current end date are never added.
                if (eventItem.IsEventEnd())
                    continue;

                m_Events.Add(id, eventItem);

                // Init clears the loaded settings, so the reply's start and end are applied after it.
                eventItem.Init();
                eventItem.LoadServerSettings(new SpecialEventDTO { id = id, start = item["start"], end = item["end"] });
            }
        }
    }

    public void Clear()
    {
        // Makes the next Restart rerun Init instead of re-initializing the now empty set.
        m_ReInit = true;
        m_Events.Clear();
    }

    public void Restart()
    {
        if (m_ReInit)
        {
            m_ReInit = false;
            Init();
        }
        else
        {
            foreach (var item in m_Events)
            {
                if (item.Value.IsAvailable())
                {
                    // Init clears ServerSettingsLoaded, so each item re-initialized here reports
                    // unavailable until its server settings or saved flag are applied again.
                    item.Value.Init();
                }
            }
        }
    }

    public void StartEvents()
    {
        foreach (var item in m_Events)
        {
            if (!item.Value.IsAvailable()) continue;
            item.Value.StartEvent();
        }
    }

    public void UpdateEvents()
    {
        foreach (var item in m_Events)
        {
            EventItem eventItem = item.Value;

            // The end check comes first, so an ended event is ended again on every call and never
            // updated.
            if (eventItem.IsEventEnd())
            {
                eventItem.EndEvent();
            }
            else if (eventItem.IsAvailable())
            {
                if (eventItem.IsStarted())
                {
                    eventItem.UpdateEvent();
                }
                else
                {
                    eventItem.StartEvent();
                }
            }
        }
    }

    public EventItem GetByKey(string key)
    {
        // Throws KeyNotFoundException for an unknown key; TryGetByKey returns false instead.
        return m_Events[key];
    }

    public bool TryGetByKey(string key, out EventItem item)
    {
        return m_Events.TryGetValue(key, out item);
    }

    public bool HasEvent(string key)
    {
        return m_Events.ContainsKey(key);
    }
}
