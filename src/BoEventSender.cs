/*
 * Collects typed parameters into one BackOffice CustomParams object and sends them as a single
 * event. When logging is on, it also builds a text line per parameter and prints it at send time.
 * Send then clears the maps and the log, so the same instance can be reused for the next event.
 */
using UnityEngine;

public class BoEventSender : IAnalyticsCustomEventsSender
{
	private const string LOG_FORMAT_PARAM = "{0}:{1}\n";

	private const string LOG_FORMAT_EVENT = "[BackOffice Logs]: {0}:\n{1}";

	private bool _enableLogs;

	private BackOfficeSDK.CustomParams _boParams;

	private string _log = string.Empty;

	public BoEventSender(bool enableLogs)
	{
		_enableLogs = enableLogs;
	}

	public void AddParam(string key, int value)
	{
		if (_boParams == null)
		{
			_boParams = new BackOfficeSDK.CustomParams();
		}
		_boParams.PutInt(key, value);
		if (_enableLogs)
		{
			_log += string.Format("{0}:{1}\n", key, value);
		}
	}

	public void AddParam(string key, double value)
	{
		if (_boParams == null)
		{
			_boParams = new BackOfficeSDK.CustomParams();
		}
		_boParams.PutDouble(key, value);
		if (_enableLogs)
		{
			_log += string.Format("{0}:{1}\n", key, value);
		}
	}

	public void AddParam(string key, string value)
	{
		if (_boParams == null)
		{
			_boParams = new BackOfficeSDK.CustomParams();
		}
		_boParams.PutString(key, value);
		if (_enableLogs)
		{
			_log += string.Format("{0}:{1}\n", key, value);
		}
	}

	public void Send(string eventName, AnalyticsSenderFilter filter = AnalyticsSenderFilter.None)
	{
		// IgnoreBackOffice only skips the send. The parameters are still cleared below, so they
		// never carry over into the next event. If no parameter was added, _boParams is still null
		// when it is passed here.
		if (filter != AnalyticsSenderFilter.IgnoreBackOffice)
		{
			BackOfficeSDK.BackOffice.SendEvent(eventName, _boParams);
		}
		if (_boParams != null)
		{
			_boParams.MapDouble.Clear();
			_boParams.MapLong.Clear();
			_boParams.MapString.Clear();
		}
		if (_enableLogs)
		{
			Debug.Log(string.Format("[BackOffice Logs]: {0}:\n{1}", eventName, _log));
			_log = string.Empty;
		}
	}
}
