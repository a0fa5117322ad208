/*
 * Event built from a list of parts and a list of conditions. Each lifecycle, game event and save
 * call runs the base EventItem behaviour first and then forwards to every part in list order;
 * availability also needs every condition to hold, and being started needs every part to report
 * started.
 */
using Assets.Scripts.Cutscene;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "SpecialEvent/SpecialEventItem")]
public class SpecialEventItem : EventItem
{
    [HideInInspector]
    public List<EventPart> parts = new List<EventPart>();
    [HideInInspector]
    public List<ConditionNode> conditions = new List<ConditionNode>();

    private List<ConditionNode> m_Conditions;
    public List<ConditionNode> Conditions
    {
        get
        {
            // Lazily copies the serialized list, and Init drops the copy so the next read rebuilds
            // it.
            if(m_Conditions == null)
            {
                m_Conditions = new List<ConditionNode>();

                for (int i = 0; i < conditions.Count; i++)
                {
                    m_Conditions.Add(conditions[i]);
                }
            }

            return m_Conditions;
        }
    }

    public override void Init()
    {
        base.Init();

        m_Conditions = null;

        for (int i = 0; i < parts.Count; i++)
        {
            // Each part receives this item as its owner before its own OnInit.
            parts[i].Init(this);
        }
    }

    public override bool HasPart<T>()
    {
        return parts.Find(x => x is T) != null;
    }

    public override T GetPart<T>()
    {
        // Returns the first part of type T, or null when there is none.
        return (T)parts.Find(x => x is T);
    }

    public override bool IsStarted()
    {
        bool isStarted = base.IsStarted();

        if (!isStarted)
            return isStarted;

        return parts.All(x => x.IsStarted());
    }

    public override void StartEvent()
    {
        // Returns early only when base and all parts report started; while any part is not
        // started, StartEvent runs again and calls every part's StartEvent again.
        if (IsStarted())
            return;

        base.StartEvent();

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].StartEvent();
        }
    }

    public override void UpdateEvent()
    {
        base.UpdateEvent();

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].UpdateEvent();
        }
    }

    public override void EndEvent()
    {
        base.EndEvent();

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].EndEvent();
        }
    }

    public override void OnGameEvent(GameEventArgs args)
    {
        base.OnGameEvent(args);

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].OnGameEvent(args);
        }
    }

    public override bool IsAvailable()
    {
        bool avalable = base.IsAvailable();

        if (!avalable || Conditions.Count == 0)
            return avalable;

        // Every condition is updated before any state is read, so one failing condition doesn't
        // skip updating the rest.
        Conditions.ForEach(x =>
        {
            x.Update();
        });

        return Conditions.All(x => x.GetState());
    }

    public override void UpdateData(SpecialEventSaveItem eventItem)
    {
        base.UpdateData(eventItem);

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].UpdateData(eventItem);
        }
    }

    public override void ApplyData(SpecialEventSaveItem eventItem)
    {
        base.ApplyData(eventItem);

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].ApplyData(eventItem);
        }
    }

    public override void ShowNotificationItem()
    {

    }
}
