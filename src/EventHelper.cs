using System;
using UnityEngine.Events;

/// <summary>
/// Calls a callback only when one is set.
/// </summary>
public static class EventHelper
{
	public static void SafeCall(Action action)
	{
		if (action != null)
			action();
	}

	public static void SafeCall(UnityAction action)
	{
		if (action != null)
			action();
	}
}
