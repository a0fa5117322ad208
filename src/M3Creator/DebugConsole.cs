using UnityEngine;

namespace M3Creator
{
    /// <summary>
    /// The editor's message line: errors and coloured notices go to the log.
    /// </summary>
    public static class DebugConsole
    {
        public static void LogError(string message)
        {
            Debug.LogError(message);
        }

        public static void LogFormat(string message, Color color)
        {
            Debug.Log(message);
        }
    }
}
