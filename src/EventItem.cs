/*
 * A configurable event asset that tracks its own init, start, expiry and server dates at run time.
 * The controller calls Init and LoadServerSettings, then uses IsAvailable, IsEventEnd, StartEvent,
 * UpdateEvent and EndEvent to move it along, while UpdateData and ApplyData copy its loaded flag
 * and end date to and from a save entry. Subclasses override the empty hooks and the part lookups.
 */
using Assets.Scripts.Cutscene;
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "SpecialEvent/EventItem")]
public class EventItem : Node
{
    public string id;
    public string popupName;

    /// <summary>
    /// These runtime fields are not serialized, so they start at their defaults instead of coming
    /// from the asset.
    /// </summary>
    [NonSerialized]
    private bool m_Inited = false;
    [NonSerialized]
    private bool m_Started;
    [NonSerialized]
    private bool m_ServerSettingsLoaded;
    [NonSerialized]
    private int m_StartDate;
    [NonSerialized]
    private int m_EndDate;

    public bool Inited {
        get { return m_Inited; }
        protected set { m_Inited = value; }
    }

    public bool ServerSettingsLoaded
    {
        get { return m_ServerSettingsLoaded; }
        private set { m_ServerSettingsLoaded = value; }
    }

    public bool Expired { get; private set; }
    public int StartDate
    {
        get { return m_StartDate; }
        private set { m_StartDate = value; }
    }
    public int EndDate
    {
        get { return m_EndDate; }
        protected set { m_EndDate = value; }
    }

    public event Action OnUpdateEvent;

    public virtual void Init()
    {
        Inited = true;
        // Re-initializing drops the loaded flag, so the item stays unavailable until
        // LoadServerSettings or ApplyData sets it again.
        ServerSettingsLoaded = false;
    }

    public virtual void LoadServerSettings(SpecialEventDTO serverSettings)
    {
        m_StartDate = DateTimeUtils.ParceDateString(serverSettings.start);
        m_EndDate = DateTimeUtils.ParceDateString(serverSettings.end);
        ServerSettingsLoaded = true;
    }

    protected void OnUpdateEventCall()
    {
        EventHelper.SafeCall(OnUpdateEvent);
    }

    public virtual bool IsStarted()
    {
        return m_Started;
    }

    public virtual void ShowNotificationItem()
    {

    }

    public virtual void ShowPopup()
    {

    }

    public virtual void StartEvent()
    {
        if (!Inited)
            Init();

        m_Started = true;
    }

    public virtual void UpdateEvent()
    {
        if (!Inited)
            Init();

        OnUpdateEventCall();
    }

    public virtual void EndEvent()
    {
        Expired = true;        
    }

    public virtual void OnGameEvent(GameEventArgs args)
    {

    }

    public virtual bool IsAvailable()
    {
        // A start date of zero or less means no start gate; for example, start 1000 with current
        // time 900 returns false.
        if (m_StartDate > 0)
        {
            int currentTime = DateTimeUtils.GetCurrentTime();

            if (currentTime < m_StartDate)
                return false;
        }

        if (Expired)
            return false;

        if (!ServerSettingsLoaded)
            return false;

        return true;
    }

    public virtual bool IsTimedEvent()
    {
        return EndDate > 0;
    }

    public int GetSecondsLeft()
    {
        return EndDate - DateTimeUtils.GetCurrentTime();
    }

    public bool IsEventEnd()
    {
        // True only for timed events whose time has run out: end 1000 at time 1001 gives -1 and
        // counts as ended, while time 1000 gives 0 and does not.
        return IsTimedEvent() && GetSecondsLeft() < 0;
    }

    public virtual void NotificationTimerEnd()
    {

    }

    public void UpdateData(SpecialEventsBlock specialEventsBlock)
    {
        // An expired event removes its save entry rather than writing one.
        if (Expired)
        {
            specialEventsBlock.RemoveById(id);
            return;
        }

        SpecialEventSaveItem eventItem = specialEventsBlock.GetOrCreateById(id);

        UpdateData(eventItem);
    }

    public void ApplyData(SpecialEventsBlock specialEventsBlock)
    {
        SpecialEventSaveItem eventItem = specialEventsBlock.GetOrCreateById(id);

        ApplyData(eventItem);
    }

    public virtual void UpdateData(SpecialEventSaveItem eventItem)
    {
        eventItem.SetPartFlags(PartsFlags.ServerSettingsHasBeenLoadedOnce, ServerSettingsLoaded);
        eventItem.EndTime = EndDate;
    }

    public virtual void ApplyData(SpecialEventSaveItem eventItem)
    {
        // OR-ed in, so a loaded flag already set in memory is kept even when the save says
        // otherwise.
        ServerSettingsLoaded |= eventItem.CheckPartFlags(PartsFlags.ServerSettingsHasBeenLoadedOnce);
        EndDate = eventItem.EndTime;
    }

    public virtual bool HasPart<T>() where T : EventPart
    {
        return false;
    }

    public virtual T GetPart<T>() where T : EventPart
    {
        return null;
    }
}
