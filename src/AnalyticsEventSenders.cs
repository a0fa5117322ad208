/*
 * Collects the typed parameters of one analytics event into a value-type record and hands the
 * finished record to a callback given at construction, rather than sending it anywhere itself.
 * Each AddParam creates the matching list on first use. Send stamps the name and filter onto the
 * record, passes it to the callback, and then resets it so the next event starts empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct AnalyticsDelayedEvent
{
	public string EventName { get; set; }
	public List<KeyValuePair<string, string>> DictStrings { get; set; }
	public List<KeyValuePair<string, int>> DictInts { get; set; }
	public List<KeyValuePair<string, double>> DictFloats { get; set; }
	public AnalyticsSenderFilter Filter { get; set; }
}

public class AnalyticsDelayedEventSender : IAnalyticsCustomEventsSender
{
	private AnalyticsDelayedEvent _event;
	private Action<AnalyticsDelayedEvent> _addMethod;

	public AnalyticsDelayedEventSender(Action<AnalyticsDelayedEvent> addMethod)
	{
		_addMethod = addMethod;
	}

	public void AddParam(string key, int value)
	{
		// A list stays null until a parameter of its type is added, so whoever receives the record
		// sees null, not an empty list, for any type that was never used.
		if (_event.DictInts == null)
		{
			_event.DictInts = new List<KeyValuePair<string, int>>();
		}
		_event.DictInts.Add(new KeyValuePair<string, int>(key, value));
	}

	public void AddParam(string key, double value)
	{
		if (_event.DictFloats == null)
		{
			_event.DictFloats = new List<KeyValuePair<string, double>>();
		}
		_event.DictFloats.Add(new KeyValuePair<string, double>(key, value));
	}

	public void AddParam(string key, string value)
	{
		if (_event.DictStrings == null)
		{
			_event.DictStrings = new List<KeyValuePair<string, string>>();
		}
		_event.DictStrings.Add(new KeyValuePair<string, string>(key, value));
	}

	public void Send(string eventName, AnalyticsSenderFilter filter = AnalyticsSenderFilter.None)
	{
		_event.EventName = eventName;
		_event.Filter = filter;
		_addMethod(_event);
		// Resetting to default nulls every list, so the next AddParam allocates fresh ones and the
		// record already handed over keeps its own lists. Without the reset, later parameters
		// would be appended into the previous event's lists.
		_event = default(AnalyticsDelayedEvent);
	}
}
