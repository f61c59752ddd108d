// Stands in for the engine's player: loads the client's first scene (login) through the engine stand-in's
// player loop and runs frames until the client quits, or for the frames or seconds the command line gives.
// Usage: Player.exe [--frames N] [--seconds S] [--settings FILE] [Key=Value ...] [game arguments ...]
// Key=Value arguments override the settings file (player.settings beside the program). Other arguments are the
// game's, as with the engine's player: they stay on the command line for it (Environment.GetCommandLineArgs).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace EnginePlayer
{
    public static class Program
    {
        const string Usage = "Usage: Player.exe [--frames N] [--seconds S] [--settings FILE] [Key=Value ...] [game arguments ...]";

        public static int Main(string[] args)
        {
            int frames = -1;
            double seconds = -1;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlayerSettings.FileName);
            var overrides = new System.Collections.Generic.List<string>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
                    else if (args[i] == "--seconds") seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
                    else if (args[i] == "--settings") file = args[++i];
                    else if (args[i].IndexOf('=') > 0) overrides.Add(args[i]);
                }
            }
            catch (Exception e)
            {
                if (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                throw;
            }

            var settings = PlayerSettings.Read(file);
            foreach (var setting in overrides)
                settings.Set(setting);
            // The client works in the run folder, as in the editor in the project's folder (Application.dataPath
            // is its Assets): relative paths, such as the UI-test recordings', are the run's.
            Directory.CreateDirectory(Application.RunFolder);
            Environment.CurrentDirectory = Application.RunFolder;

            PlayerLoop.RealTime = true;
            Start(settings);
            int ran = Run(frames, seconds);
            if (!PlayerLoop.HasQuit)
            {
                // The player is closed: the client gets OnApplicationQuit as when its window closes.
                Application.Quit();
                PlayerLoop.RunFrame();
            }
            Debug.Log("Player: stopped after " + ran + " frames");
            return 0;
        }

        // The engine's start: the settings handed over, the scene and prefab tables set, the login scene asked for;
        // the first frame loads it.
        public static void Start(PlayerSettings settings)
        {
            settings.Apply();
            Scenes.Configure = settings.Configure;
            Scenes.Use();
            Application.LoadLevel(Scene.Login);
        }

        // Frames paced to PlayerLoop.FrameTime until the client quits or a limit (if not negative) is reached.
        static int Run(int frames, double seconds)
        {
            var clock = Stopwatch.StartNew();
            int ran = 0;
            while (!PlayerLoop.HasQuit && (frames < 0 || ran < frames) && (seconds < 0 || clock.Elapsed.TotalSeconds < seconds))
            {
                var start = clock.Elapsed.TotalSeconds;
                PlayerLoop.RunFrame();
                ran++;
                var rest = PlayerLoop.FrameTime - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            return ran;
        }
    }
}
