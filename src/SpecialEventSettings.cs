/*
 * Asset that lists the configured events and searches them by id with a linear Find.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(menuName = "SpecialEvent/SpecialEventSettings")]
public class SpecialEventSettings : ScriptableObject
{
    public List<EventItem> items;

    public EventItem GetItem(string id)
    {
        return items.Find(x => x.id == id);
    }

    public bool TryGetItem(string id, out EventItem item)
    {
        // The first item with the id wins; if none has it, item is null and the method returns
        // false.
        item = GetItem(id);
        if (item == null)
            return false;

        return true;
    }
}
