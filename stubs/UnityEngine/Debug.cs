// Stand-in for Unity's engine (headless): Debug logging to standard output, with a hook for hosts.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every logged line as printed (errors start with "ERROR: ", warnings with "WARNING: ").</summary>
        public static event Action<string> OnLog;

        /// <summary>Whether log lines go to Console.Out (on by default).</summary>
        public static bool WriteToConsole { get; set; } = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Format(format, args));

        public static void LogException(Exception exception)
        {
            string where = "";
            string st = exception.StackTrace;
            if (!string.IsNullOrEmpty(st))
            {
                string first = st.Split('\n')[0].Trim();
                if (first.StartsWith("at ")) first = first.Substring(3);
                where = " (at " + first + ")";
            }
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}{where}", exception.StackTrace ?? "");
        }

        static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message switch
            {
                null => "Null",
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => message.ToString(),
            };
            string prefix = type switch
            {
                LogType.Error or LogType.Exception or LogType.Assert => "ERROR: ",
                LogType.Warning => "WARNING: ",
                _ => "",
            };
            // Line breaks become a literal \n, so each message prints as one line; Unity keeps a
            // multi-line message as written.
            string line = prefix + text.Replace("\r\n", "\n").Replace("\n", "\\n");
            if (WriteToConsole) Console.Out.WriteLine(line);
            OnLog?.Invoke(line);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
