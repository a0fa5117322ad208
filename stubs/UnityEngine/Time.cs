// Stand-in for Unity's engine (headless): Time. A frame is a fixed step of 1/60 s of game time.
namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameStep = 1.0 / 60.0;
        internal static double s_Time;
        internal static int s_FrameCount;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static float deltaTime => (float)(FrameStep * s_TimeScale);
        public static int frameCount => s_FrameCount;

        internal static void Advance()
        {
            s_Time += FrameStep * s_TimeScale;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
