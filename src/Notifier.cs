/*
 * The base entry of the UI notification tree. It has a key and an optional parent key, and it
 * shows while it is not viewed and its optional predicate passes. Its viewed state is kept only in
 * memory.
 */
using System;

public class Notifier
{
	/// <summary>
	/// This field is never saved, so a new instance always starts unviewed.
	/// </summary>
	private bool _viewed;

	public string Key { get; private set; }

	public int Value { get; private set; }

	public string ParentKey { get; private set; }

	public Predicate<SavesData> AvailablePredicate { get; private set; }

	public Notifier(string key, string parentKey = null, Predicate<SavesData> availablePredicate = null)
	{
		Key = key;
		ParentKey = parentKey;
		AvailablePredicate = availablePredicate;
	}

	public virtual void SetViewed(bool value, SavesData savesData)
	{
		_viewed = value;
	}

	public virtual bool IsAvailable(SavesData savesData)
	{
		if (_viewed)
		{
			return false;
		}
		if (AvailablePredicate != null && !AvailablePredicate(savesData))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True lets the controller reset _viewed to false whenever GardenScene loads, which makes the
	/// notifier show again.
	/// </summary>
	public virtual bool ShoudlClearViewedOnSceneLoad()
	{
		return true;
	}
}
