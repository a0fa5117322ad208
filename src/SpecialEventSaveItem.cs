/*
 * Saved state of one special event: its id, end time, completed-level count, flags and a list of
 * typed part records. Parts are found by runtime type, so GetPart returns the first match, and
 * that match can be a subclass of the requested type.
 */
using GameDevWare.Serialization;

using System.Collections.Generic;

[TypeSerializer(typeof(ExtendedSaveItemSerializer<SpecialEventSaveItem>))]
public class SpecialEventSaveItem
{
    [ExtendedDataMember("i")]
    public string Id { get; set; }

    [ExtendedDataMember("e")]
    public int EndTime { get; set; }

    [ExtendedDataMember("c")]
    public int levelsCompleted;

    [ExtendedDataMember("p")]
    public List<BasePartSaveItem> parts = new List<BasePartSaveItem>();

    [ExtendedDataMember("f")]
    public PartsFlags partsFlags;

    public T GetPart<T>() where T : BasePartSaveItem
    {
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] is T)
                return parts[i] as T;
        }

        // Returns null when no part of that type has been added.
        return null;
    }

    public void AddPart(BasePartSaveItem part)
    {
        parts.Add(part);
    }

    public void RemoveAllParts<T>() where T: BasePartSaveItem
    {   
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] is T)
            {
                parts.Remove(parts[i]);
                // Steps the index back after a removal so the element that shifted into this index
                // is also checked.
                i--;
            }
        }
    }

    public void SetPartFlags(PartsFlags flags, bool value)
    {
        if(value)
        {
            partsFlags |= flags;
        }
        else
        {
            partsFlags &= ~flags;
        }
    }

    public bool CheckPartFlags(PartsFlags flags)
    {
        // The same all-bits test as on FlagsPartSaveItem: every requested bit must be set.
        return (partsFlags & flags) == flags;
    }
}
