// Stands in for the Unity engine's Time: a plain stand-in, not the engine. The PlayerLoop advances it.
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Values move only when Advance runs, one frame per call, with time and deltaTime scaled by
    /// timeScale; fixedDeltaTime starts at 0 here, not at Unity's 0.02.
    /// </summary>
    public static class Time
    {
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static float now;
        internal static float unscaledNow;
        internal static float delta;
        internal static float unscaledDelta;
        internal static int frames;
        internal static float levelLoadTime;
        static float scale = 1f;

        public static float time { get { return now; } }
        public static float deltaTime { get { return delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float fixedDeltaTime { get; set; }
        public static int frameCount { get { return frames; } }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            now = unscaledNow = delta = unscaledDelta = levelLoadTime = 0f;
            frames = 0;
            scale = 1f;
            clock.Reset();
            clock.Start();
        }

        internal static void Advance(float step)
        {
            unscaledDelta = step;
            delta = step * scale;
            unscaledNow += step;
            now += delta;
            frames++;
        }
    }
}
