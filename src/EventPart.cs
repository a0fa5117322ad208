/*
 * Base for the pieces of a SpecialEventItem, which forwards its lifecycle, game events and save
 * calls to every part.
 */
using Assets.Scripts.Cutscene;
using System;

[Serializable]
public abstract class EventPart : Node
{
    public SpecialEventItem EventItem { get; set; }

    public void Init(SpecialEventItem item)
    {
        EventItem = item;
        OnInit();
    }

    public abstract void OnInit();

    public virtual void StartEvent() { }
    public virtual void UpdateEvent() { }
    public virtual void EndEvent() { }
    public virtual void OnGameEvent(GameEventArgs args) { }

    public virtual void UpdateData(SpecialEventSaveItem specialEventSaveItem) { }

    public virtual void ApplyData(SpecialEventSaveItem specialEventSaveItem) { }

    /// <summary>
    /// Returns true by default so a part never holds back its owner's IsStarted.
    /// </summary>
    public virtual bool IsStarted() { return true; }
}
