// Stand-in for Unity's Time, Debug (to standard output), Application (Quit sets the host's quit
// flag) and PlayerPrefs (kept in memory; Save writes PlayerPrefs.txt in the working folder, which
// the next run reads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// The context object is ignored; Unity uses it to highlight that object in the console.
        /// </summary>
        public static void Log(object message, Object context = null) => Console.WriteLine(message);

        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        /// <summary>
        /// Always true here, whereas in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Only sets the flag that Main's loop and wait command check, so the current frame still
        /// finishes.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, float> s_floats;

        private static Dictionary<string, float> Floats
        {
            get
            {
                if (s_floats != null) return s_floats;
                s_floats = new Dictionary<string, float>();
                if (File.Exists(FileName))
                {
                    foreach (string line in File.ReadAllLines(FileName))
                    {
                        int split = line.LastIndexOf('=');
                        if (split > 0 && float.TryParse(line.Substring(split + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                            s_floats[line.Substring(0, split)] = value;
                    }
                }
                return s_floats;
            }
        }

        public static float GetFloat(string key, float defaultValue) => Floats.TryGetValue(key, out float value) ? value : defaultValue;

        public static void SetFloat(string key, float value) => Floats[key] = value;

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Floats)
                lines.Add(pair.Key + "=" + pair.Value.ToString("R", CultureInfo.InvariantCulture));
            File.WriteAllLines(FileName, lines);
        }

        internal static void Reset() => s_floats = null;
    }
}
