using System;

/// <summary>
/// Flags an event keeps in its save item.
/// </summary>
[Flags]
public enum PartsFlags
{
	None = 0,
	ServerSettingsHasBeenLoadedOnce = 1,
	Started = 2
}
