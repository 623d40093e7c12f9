// Stand-in for UnityEngine.Time (Unity 4): game time advances by Host.frameTime per frame; real time from a stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        static int _frameCount = 1;
        static readonly Stopwatch _clock = Stopwatch.StartNew();

        public static float time { get { return (float)_time; } }
        public static float deltaTime { get { return Host.frameTime; } }
        public static int frameCount { get { return _frameCount; } }
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
        public static double highPerfTime { get { return _clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            _time += (double)(decimal)deltaTime;
            _frameCount++;
        }

        internal static void Reset()
        {
            _time = 0;
            _frameCount = 1;
            _clock.Restart();
        }
    }
}
