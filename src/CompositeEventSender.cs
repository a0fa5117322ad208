/// <summary>
/// Passes every parameter and every Send call on to each child sender in the order given, so one
/// call site can feed several backends. Each child keeps its own pending parameters and applies the
/// filter itself. An exception from one child stops the later children from receiving that call.
/// </summary>
public class CompositeEventSender : IAnalyticsCustomEventsSender
{
	private IAnalyticsCustomEventsSender[] _children;

	public CompositeEventSender(params IAnalyticsCustomEventsSender[] children)
	{
		_children = children;
	}

	public void AddParam(string key, int value)
	{
		foreach (IAnalyticsCustomEventsSender customEventsSender in _children)
		{
			customEventsSender.AddParam(key, value);
		}
	}

	public void AddParam(string key, double value)
	{
		foreach (IAnalyticsCustomEventsSender customEventsSender in _children)
		{
			customEventsSender.AddParam(key, value);
		}
	}

	public void AddParam(string key, string value)
	{
		foreach (IAnalyticsCustomEventsSender customEventsSender in _children)
		{
			customEventsSender.AddParam(key, value);
		}
	}

	public void Send(string eventName, AnalyticsSenderFilter filter = AnalyticsSenderFilter.None)
	{
		foreach (IAnalyticsCustomEventsSender customEventsSender in _children)
		{
			customEventsSender.Send(eventName, filter);
		}
	}
}
