using UnityEngine;

/// <summary>
/// App-wide hooks: the switch between the garden and the match-3 game, screen sleep and remote logs.
/// </summary>
public static class AppUtils
{
	public static void OnMatch3Started()
	{
		EnableScreenSleep(false);
	}

	public static void OnLocationStarted()
	{
		EnableScreenSleep(true);
	}

	/// <summary>
	/// The screen may dim and sleep only when enabled; during a level it stays on.
	/// </summary>
	public static void EnableScreenSleep(bool enable)
	{
		Screen.sleepTimeout = enable ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// A message for the remote log; with no log service it goes to the local log.
	/// </summary>
	public static void LogToUnityServer(string message)
	{
		Debug.Log("[Server log] " + message);
	}

	public static void LogToUnityServerWithLevel(string message)
	{
		int level = GameController.HasInstance ? GameController.Instance.GetMatch3Level() : 0;
		LogToUnityServer("[Level " + level + "] " + message);
	}
}
