// Headless stand-in for the BackOffice analytics SDK: it keeps and prints the events it is sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace BackOfficeSDK
{
	public class CustomParams
	{
		public Dictionary<string, double> MapDouble = new Dictionary<string, double>();
		public Dictionary<string, long> MapLong = new Dictionary<string, long>();
		public Dictionary<string, string> MapString = new Dictionary<string, string>();

		public void PutInt(string key, int value) => MapLong[key] = value;

		public void PutDouble(string key, double value) => MapDouble[key] = value;

		public void PutString(string key, string value) => MapString[key] = value;
	}

	public static class BackOffice
	{
		/// <summary>Every event sent, with a copy of its parameters (key to value), oldest first.</summary>
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		static BackOffice() => Host.OnReset += SentEvents.Clear;

		public static void SendEvent(string eventName, CustomParams customParams)
		{
			var values = new Dictionary<string, object>();
			if (customParams != null)
			{
				foreach (var p in customParams.MapLong) values[p.Key] = p.Value;
				foreach (var p in customParams.MapDouble) values[p.Key] = p.Value;
				foreach (var p in customParams.MapString) values[p.Key] = p.Value;
			}
			SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, values));
			Debug.Log("[BackOffice] " + eventName + string.Concat(values.Select(p => " " + p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}
	}
}
