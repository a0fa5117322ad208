// Stand-in for Unity's engine (headless): GUIUtility, whose system clipboard is a string kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        static GUIUtility() => Host.OnReset += () => systemCopyBuffer = "";

        /// <summary>The system clipboard's text.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
