// Stand-in for the Unity engine: Time, Input, Application, Debug, Screen, SystemInfo and SceneManager, read from this machine and the host.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This clock starts when the Time class is first used, not when the player starts as
        /// Unity's realtimeSinceStartup does.
        /// </summary>
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static float s_LastFrame, s_LevelLoaded;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoaded; } }

        internal static void NextFrame()
        {
            float now = realtimeSinceStartup;
            deltaTime = Math.Min(now - s_LastFrame, 1f / 3); // Unity's maximumDeltaTime
            s_LastFrame = now;
            time += deltaTime;
            frameCount++;
        }

        internal static void LevelLoaded() { s_LevelLoaded = time; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.s_KeysDown.Contains(key); }
    }

    /// <summary> Unity's key codes, with Unity's numbers (letters are lower-case ASCII). </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Application
    {
        public static string version { get { return Engine.Version; } }
        public static string dataPath { get { return Engine.DataPath; } }

        public static string temporaryCachePath
        {
            get
            {
                Directory.CreateDirectory(Engine.TemporaryCachePath);
                return Engine.TemporaryCachePath;
            }
        }

        /// <summary> At the end of the frame: OnApplicationQuit on every live script, then the player ends unless one cancelled. </summary>
        public static void Quit() { Engine.RequestQuit(); }

        [Obsolete("CancelQuit is deprecated. Use the wantsToQuit event instead.")]
        public static void CancelQuit() { Engine.s_QuitCancelled = true; }

        /// <summary>
        /// Only writes the URL to standard output. Unity opens it with the system's default
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Console.WriteLine("[Log] " + Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + Text(message)); }
        /// <summary>
        /// Prints only the exception's type name and message, without the stack trace that Unity
        /// logs.
        /// </summary>
        public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception.GetType().Name + ": " + exception.Message); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    /// <summary> The player window: sized by SetResolution; currentResolution is this machine's monitor. </summary>
    public static class Screen
    {
        static Resolution? s_Monitor;

        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        /// <summary>
        /// Applies the new size at once and ignores fullscreen. Unity switches the resolution,
        /// fullscreen mode included, when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static Resolution currentResolution
        {
            get
            {
                if (s_Monitor == null) s_Monitor = Monitor();
                return s_Monitor.Value;
            }
        }

        /// <summary> The first connected display's preferred mode from /sys/class/drm, else 1920x1080. </summary>
        static Resolution Monitor()
        {
            Resolution r = new Resolution { width = 1920, height = 1080 };
            try
            {
                foreach (string dir in Directory.GetDirectories("/sys/class/drm"))
                {
                    string status = Path.Combine(dir, "status"), modes = Path.Combine(dir, "modes");
                    if (!File.Exists(status) || File.ReadAllText(status).Trim() != "connected" || !File.Exists(modes)) continue;
                    string[] wh = File.ReadAllText(modes).Split('\n')[0].Trim().Split('x');
                    if (wh.Length == 2 && int.TryParse(wh[0], out int w) && int.TryParse(wh[1].TrimEnd('i'), out int h))
                    {
                        r.width = w;
                        r.height = h;
                        break;
                    }
                }
            }
            catch (Exception) { }
            return r;
        }
    }

    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    /// <summary> This machine, as Unity reports it; there is no GPU here ("Null Device"). </summary>
    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "Null"; } }
        public static int graphicsMemorySize { get { return 0; } }

        public static OperatingSystemFamily operatingSystemFamily
        {
            get
            {
                if (OperatingSystem.IsLinux()) return OperatingSystemFamily.Linux;
                if (OperatingSystem.IsWindows()) return OperatingSystemFamily.Windows;
                return OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Other;
            }
        }

        public static string deviceModel
        {
            get
            {
                string model = ReadLine("/sys/class/dmi/id/product_name", null);
                return string.IsNullOrEmpty(model) ? Environment.MachineName : model;
            }
        }

        public static string processorType
        {
            get
            {
                string name = ReadLine("/proc/cpuinfo", "model name");
                return name == null ? RuntimeInformation.ProcessArchitecture.ToString() : name.Substring(name.IndexOf(':') + 1).Trim();
            }
        }

        public static int systemMemorySize
        {
            get
            {
                string total = ReadLine("/proc/meminfo", "MemTotal");
                if (total != null && long.TryParse(total.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1], out long kb)) return (int)(kb / 1024);
                return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
            }
        }

        /// <summary> The first line of a file that starts with PREFIX (any line when null). </summary>
        static string ReadLine(string file, string prefix)
        {
            try
            {
                foreach (string line in File.ReadLines(file))
                    if (prefix == null || line.StartsWith(prefix)) return line.Trim();
            }
            catch (Exception) { }
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    /// <summary> Scene loads happen at the end of the frame; only scenes of the build list can be loaded. </summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Engine.s_ActiveScene; }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        /// <summary>
        /// mode is ignored, so an Additive request is passed on exactly like a Single one. Unity
        /// adds the scene beside those already loaded.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < Engine.BuildScenes.Length) Engine.RequestScene(Engine.BuildScenes[sceneBuildIndex]);
            else Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
        }
    }
}
