/// <summary>
/// A sink of custom analytics events: the parameters are added one by one, then Send names the event and sends it.
/// </summary>
public interface IAnalyticsCustomEventsSender
{
	void AddParam(string key, int value);

	void AddParam(string key, double value);

	void AddParam(string key, string value);

	void Send(string eventName, AnalyticsSenderFilter filter = AnalyticsSenderFilter.None);
}
