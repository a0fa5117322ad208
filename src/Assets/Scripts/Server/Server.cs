using System;

namespace Assets.Scripts.Server
{
	/// <summary>
	/// The older client of the game server: it asks for the events' schedule and hands back the reply as the
	/// JSON text {"data":[{"id","start","end"},...]}.
	/// </summary>
	public class Server : MonoSingleton<Server>
	{
		/// <summary>
		/// The callback gets false and no text when the request fails.
		/// </summary>
		public void GetEvents(Action<bool, string> callback)
		{
			string schedule = GameServer.Instance.SpecialEvents.GetSchedule();
			if (schedule == null)
			{
				callback(false, null);
				return;
			}
			callback(true, "{\"data\":" + schedule + "}");
		}
	}//EndOfclass
}
