// Stand-in for the Unity player's static services: Time, Input, Screen, Application, Debug,
// PlayerPrefs (kept in a file in persistentDataPath) and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_FrameTime = 1f / 60f;
        internal static float s_DeltaTime, s_UnscaledDeltaTime, s_Time, s_FixedTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => Engine.InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float time => Engine.InFixedStep ? s_FixedTime : s_Time;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly bool[] s_MouseDown = new bool[3], s_MouseUp = new bool[3];
        static readonly List<Touch> s_Touches = new List<Touch>();
        static Vector3 s_MousePosition;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => s_MouseDown[button];
        public static bool GetMouseButtonUp(int button) => s_MouseUp[button];
        public static Vector3 mousePosition => s_MousePosition;
        public static int touchCount => s_Touches.Count;
        public static Touch GetTouch(int index) => s_Touches[index];

        internal static void PressKey(KeyCode key) => s_KeysDown.Add(key);

        internal static void Mouse(Vector2 position, bool down)
        {
            s_MousePosition = position;
            if (down) s_MouseDown[0] = true; else s_MouseUp[0] = true;
        }

        internal static void AddTouch(Vector2 position, TouchPhase phase) => s_Touches.Add(new Touch { position = position, phase = phase });

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            Array.Clear(s_MouseDown, 0, 3);
            Array.Clear(s_MouseUp, 0, 3);
            s_Touches.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here, where Unity reports the real screen.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 0;
    }

    public enum RuntimePlatform { WindowsEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer, tvOS }
    public enum SystemLanguage { English }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static string s_DataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

        public static string persistentDataPath => s_DataPath;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Platform, identifier and language are fixed values here and isEditor is always false,
        /// where Unity reports the running build.
        /// </summary>
        public static string identifier => "com.example.cube";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate = -1;

        /// <summary>
        /// Only prints the address, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        /// <summary>Sends OnApplicationQuit and ends the host's loop.</summary>
        public static void Quit()
        {
            if (Engine.s_QuitRequested) return;
            Engine.s_QuitRequested = true;
            Console.WriteLine("Application.Quit");
            Engine.SendToAll("OnApplicationQuit");
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Exception in a log handler: " + ex);
            }
        }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled) return;
            Console.Error.WriteLine($"{type}: {message}");
            Application.Raise(message?.ToString() ?? "Null", string.Empty, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception)
        {
            if (unityLogger.logEnabled) Engine.LogException(exception);
        }
    }

    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Read().TryGetValue(key, out string value) && int.TryParse(value, out int result) ? result : defaultValue;

        /// <summary>
        /// Each SetInt rewrites the file at once, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value.ToString();
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

    }

    public static class SystemInfo
    {
        /// <summary>Made once for a data folder and kept there.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }

        public static string deviceName => "StandInDevice";
    }
}
