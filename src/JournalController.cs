using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The journal's photo fragments; the unlocked ones are kept in the save's progress.
/// </summary>
public class JournalController
{
	public List<PhotoFragment> photoFragments = new List<PhotoFragment>();

	/// <summary>
	/// A random fragment still locked; null when none is.
	/// </summary>
	public PhotoFragment GetRandomPhotoFragment()
	{
		var locked = photoFragments.Where(x => !x.Unlocked).ToArray();
		return locked.Length == 0 ? null : locked[Random.Range(0, locked.Length)];
	}

	public void UnlockPhotoFragment(PhotoFragment fragment)
	{
		fragment.Unlocked = true;
	}
}
