/*
 * Save block holding the list of per-event save items, saved under key "l". Lookups by id scan the
 * list in order, and GetOrCreateById adds a new item when none matches, so later saves keep it.
 */
using GameDevWare.Serialization;

using System.Collections.Generic;

[TypeSerializer(typeof(ExtendedSaveItemSerializer<SpecialEventsBlock>))]
public class SpecialEventsBlock
{
    [ExtendedDataMember("l")]
    public List<SpecialEventSaveItem> list = new List<SpecialEventSaveItem>();

    public void FixNullElements()
    {
        // Null entries are removed because the id lookups below read each element's Id.
        list.RemoveAll(x => x == null);
    }

    public void UpdateBlock()
    {
    }

    public SpecialEventSaveItem GetOrCreateById(string id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (id.Equals(list[i].Id))
            {
                return list[i];
            }
        }

        // A new item starts with a zero level count, no flags and no parts.
        var newItem = new SpecialEventSaveItem();
        newItem.Id = id;
        list.Add(newItem);
        return newItem;
    }

    public void RemoveById(string id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (id.Equals(list[i].Id))
            {
                list.Remove(list[i]);
            }
        }
    }
}
