// Headless stand-in for the game server's special events request: it answers the schedule it holds (none by default), and null while offline.
using System;
using System.Text.Json;

namespace Assets.Scripts.Network
{
	public class SpecialEventsApi
	{
		readonly GameServer _server;

		public SpecialEventsApi(GameServer server)
		{
			_server = server;
		}

		/// <summary>The schedule as the server sends it: a JSON array of {"id","type","minm3","maxm3","start","end"}.</summary>
		public string Schedule = "[]";

		/// <summary>The schedule's JSON text; null while offline.</summary>
		public string GetSchedule() => _server.IsOnline() ? Schedule : null;

		/// <summary>
		/// Hands the callback the schedule read into the array of DTOs that it takes, or null while offline.
		/// </summary>
		public void GetSpecialEvents(Delegate callback)
		{
			string schedule = GetSchedule();
			Type arrayType = callback.Method.GetParameters()[0].ParameterType;
			object events = schedule == null ? null : JsonSerializer.Deserialize(schedule, arrayType, new JsonSerializerOptions { IncludeFields = true });
			callback.DynamicInvoke(events);
		}
	}
}
