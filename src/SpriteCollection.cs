using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class keeps sprite sequences to animate.
/// </summary>
public class SpriteCollection : ScriptableObject
{
    //! Sprite group in list.
    [System.Serializable]
    public class SpriteGroup
    {
        //! Sprite Name
        public string name;
        //! Sprites for each group
        public Sprite[] sprites;
    }

    //! List of sprite sequences
    public List<SpriteGroup> list;

    /// <summary>
    /// Try to get group by name.
    /// </summary>
    /// <param name="name">Name of group to find.</param>
    /// <returns>Group according name or null if not found.</returns>
    public SpriteGroup GetSpriteGroup(string name)
    {
        // A linear search where the first match wins, so a later group with a duplicate name is
        // never returned.
        foreach (var group in list)
        {
            // A null name throws NullReferenceException. The comparison is ordinal and
            // case-sensitive.
            if (name.Equals(group.name))
            {
                return group;
            }
        }

        return null;
    }

    /// <summary>
    /// Get group by index.
    /// </summary>
    /// <param name="index">Index into group to find.</param>
    /// <returns>Group at the index clamped to the list range.</returns>
    public SpriteGroup GetSpriteGroup(int index)
    {
        // Out-of-range indices snap to an end. With 4 groups, -3 gives 0 and 10 gives 3. An empty
        // list clamps to -1 and throws.
        index = Mathf.Clamp(index, 0, list.Count - 1);
        return list[index];
    }
}
