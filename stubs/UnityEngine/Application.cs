// Stands in for the Unity engine's Application: a plain stand-in, not the engine.
// Paths sit under the run's folder: $ASTROLORDS_DATA, or ./run below the current directory.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {

        static string runFolder;

        // The folder of the run that every path below sits in, fixed on first use (the start program then
        // works in it).
        public static string RunFolder
        {
            get
            {
                if (runFolder == null)
                {
                    var env = Environment.GetEnvironmentVariable("ASTROLORDS_DATA");
                    runFolder = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Environment.CurrentDirectory, "run") : env);
                }
                return runFolder;
            }
        }

        static string Folder(string name)
        {
            var path = Path.Combine(RunFolder, name);
            Directory.CreateDirectory(path);
            return path.Replace('\\', '/');
        }

        // As the editor gives it: the Assets folder of the project, here the run folder.
        public static string dataPath { get { return Folder("Assets"); } }
        public static string persistentDataPath { get { return Folder("persistent"); } }

        // A standalone desktop player: WindowsPlayer, or the name in $ASTROLORDS_PLATFORM.
        public static RuntimePlatform platform
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("ASTROLORDS_PLATFORM");
                RuntimePlatform p;
                if (!string.IsNullOrEmpty(env) && Enum.IsDefined(typeof(RuntimePlatform), env))
                    p = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), env);
                else p = RuntimePlatform.WindowsPlayer;
                return p;
            }
        }

        /// <summary>
        /// This is always false, where Unity reports whether the code runs inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        public static string srcValue { get { return ""; } }

        public static string loadedLevelName
        {
            get { return PlayerLoop.sceneName; }
        }

        public static void LoadLevel(string name)
        {
            PlayerLoop.RequestScene(name, false);
        }

        public static void LoadLevel(int index)
        {
            PlayerLoop.RequestScene(PlayerLoop.SceneName(index), false);
        }

        public static void LoadLevelAdditive(string name)
        {
            PlayerLoop.RequestScene(name, true);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return PlayerLoop.RequestScene(name, false);
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return PlayerLoop.SceneKnown(levelName);
        }

        public static bool HasProLicense()
        {
            return false;
        }

        /// <summary>
        /// Unity ends the player here; this stub only sets a flag on PlayerLoop.
        /// </summary>
        public static void Quit()
        {
            PlayerLoop.quitRequested = true;
        }

        /// <summary>
        /// Unity opens the address in the system browser; this stub only logs it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// Unity calls the named function of the hosting web page with the arguments; this stub
        /// ignores the arguments and logs only the name.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args)
        {
            Debug.Log("ExternalCall: " + functionName);
        }

        public static void CaptureScreenshot(string filename)
        {
            Debug.Log("CaptureScreenshot: " + filename);
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        LinuxPlayer = 13,
        WP8Player = 21,
        TizenPlayer = 23,
        PSP2 = 24,
        PS4 = 25,
        XboxOne = 27,
        SamsungTVPlayer = 28
    }
}
