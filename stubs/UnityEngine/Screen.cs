// Stands in for the Unity engine's Screen, SystemInfo, QualitySettings and Caching: a plain stand-in,
// not the engine. A fixed desktop window; settings hold what is set on them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each class keeps its values in static fields or returns fixed ones, with no real display,
    /// device or cache behind them.
    /// </summary>
    public static class Screen
    {
        static int w = 1280, h = 800;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen { get; set; }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 800 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Environment.MachineName.ToLowerInvariant(); }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static int systemMemorySize
        {
            get { return 8192; }
        }

    }

    public static class QualitySettings
    {
        static int level = 2;

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }

    }

    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        /// <summary>
        /// This gives false for every url and version, so nothing ever counts as cached, unlike
        /// Unity, which checks its cache.
        /// </summary>
        public static bool IsVersionCached(string url, int version)
        {
            return false;
        }

    }
}
