/*
 * Tracks unlocked photo fragments, restores them from a bit mask and picks random locked ones;
 * FragmentSize derives a type code from dimensions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct FragmentSize
{
    public int Width { get; set; }

    public int Height { get; set; }

    /// <summary>
    /// The code ignores orientation: Width 2, Height 3 gives 100*5+1 = 501, and so does Width 3,
    /// Height 2.
    /// </summary>
    public int FragmentType
    {
        get { return 100 * (Width + Height) + Mathf.Abs(Width - Height); }
    }
}

public class HistoricalPhoto
{
    public List<PhotoFragment> fragments = new List<PhotoFragment>();

    public string Id
    {
        get; set;
    }

    public IEnumerable<PhotoFragment> GetUnlockedFragments()
    {
        return fragments.Where(x => x.Unlocked);
    }

    public bool IsAllFragmentsUnlocked()
    {
        return fragments.All(x => x.Unlocked);
    }

    public bool IsAllFragmentsLocked()
    {
        return fragments.All(x => !x.Unlocked);
    }

    public PhotoFragment GetRandomPhotoFragment()
    {
        var lockedFragments = fragments.Where(x => !x.Unlocked).ToArray();
        // At least one fragment must be locked; with none, indexing the empty array throws.
        return lockedFragments[Random.Range(0, lockedFragments.Length)];
    }

    public void ApplyProgress(long frags)
    {
        for (var i = 0; i < fragments.Count; i++)
        {
            var fragment = fragments[i];
            // Bit Id of frags unlocks that fragment, e.g. Id 3 tests mask 8; set bits only unlock,
            // never relock.
            long mask = 1L << fragment.Id;
            if ((frags & mask) == mask)
            {
                fragment.Unlocked = true;
            }
        }
    }
}
