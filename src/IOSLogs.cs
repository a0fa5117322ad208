using UnityEngine;
using System.Runtime.InteropServices;

public class IOSLogs : MonoSingleton<IOSLogs>
{
    void Awake()
    {
        if (MonoLoggerCallback == null)
        {
            MonoLoggerCallback = LogToiOS;
        }
        Application.logMessageReceived += MonoLoggerCallback;
    }    

#if UNITY_IOS
    [DllImport ("__Internal")]
    private static extern void LogToAddon(string message, string stackTrace, LogType type);
#endif

    static Application.LogCallback MonoLoggerCallback;

	public static void LogToiOS(string logString, string stackTrace, LogType type)
	{
#if UNITY_IOS && !UNITY_EDITOR
		if (type == LogType.Exception)
        {
			LogToAddon(logString, stackTrace, type);
		}
#endif
	}
}
