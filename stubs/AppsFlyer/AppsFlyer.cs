// Headless stand-in for the AppsFlyer SDK (its static Unity API): it keeps the events it is sent, and prints them; its setup calls keep nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	/// <summary>Every rich event tracked, oldest first.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	static AppsFlyer() => Host.OnReset += () => TrackedEvents.Clear();

	public static void setAppsFlyerKey(string key) { }

	public static void setIsDebug(bool isDebug) { }

	public static void setAppID(string appId) { }

	public static void setAndroidIdData(string androidId) { }

	public static void init(string devKey)
	{
		Debug.Log("[AppsFlyer] init");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues)));
		Debug.Log("[AppsFlyer] " + eventName + string.Concat(eventValues.Select(p => " " + p.Key + "=" + p.Value)));
	}
}
