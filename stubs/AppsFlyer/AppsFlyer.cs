// Headless stand-in for the AppsFlyer SDK (its static Unity API): it keeps its setup and the events it is sent, and prints them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static string DevKey { get; private set; }
	public static string AppId { get; private set; }
	public static string AndroidId { get; private set; }
	public static bool IsDebug { get; private set; }
	public static bool Started { get; private set; }

	/// <summary>Every rich event tracked, oldest first.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	static AppsFlyer() => Host.OnReset += () =>
	{
		DevKey = AppId = AndroidId = null;
		IsDebug = Started = false;
		TrackedEvents.Clear();
	};

	public static void setAppsFlyerKey(string key) => DevKey = key;

	public static void setIsDebug(bool isDebug) => IsDebug = isDebug;

	public static void setAppID(string appId) => AppId = appId;

	public static void setAndroidIdData(string androidId) => AndroidId = androidId;

	public static void init(string devKey)
	{
		DevKey = devKey;
		Started = true;
		Debug.Log("[AppsFlyer] init " + AppId);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues)));
		Debug.Log("[AppsFlyer] " + eventName + string.Concat(eventValues.Select(p => " " + p.Key + "=" + p.Value)));
	}
}
