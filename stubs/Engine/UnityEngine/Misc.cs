// Stand-in for Unity's Debug, Application, Screen, Input (fed by the start and tests), XRSettings and script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();
        public static readonly List<string> Logged = new List<string>();

        /// <summary>
        /// Every level goes to the Logged list and standard output under one lock. The context
        /// argument of the overloads below is dropped here, whereas Unity uses it to link the log
        /// entry to that object.
        /// </summary>
        static void Write(string kind, object message)
        {
            var line = kind + ": " + (message?.ToString() ?? "Null");
            lock (s_Lock)
            {
                Logged.Add(line);
                Console.WriteLine(line);
            }
        }

        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Error", exception);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public static class Application
    {
        static string s_PersistentDataPath;

        // The folder exists whenever it is read, as on a device.
        public static string persistentDataPath
        {
            // Unity's path is read-only and set by the platform. Here it comes from the
            // WELRIDOR_DATA variable or a temp folder, and the setter can overwrite it.
            get
            {
                s_PersistentDataPath ??= Environment.GetEnvironmentVariable("WELRIDOR_DATA") is string env && env != ""
                    ? env : Path.Combine(Path.GetTempPath(), "welridor-data");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set => s_PersistentDataPath = value;
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Nothing is opened here: the URL is only printed and recorded in OpenedUrls, whereas
        /// Unity hands it to the system.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            OpenedUrls.Add(url);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 2160;
        // The device's screen: a host (or test) picks another phone's size with it, as Unity's player does.
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        /// <summary>
        /// The refresh rate is always 60 here, where Unity reports the display's actual rate.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    // Input state is what the start or a test feeds in; "down" means pressed now but not at the end of the last frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysBefore = new HashSet<KeyCode>();
        static readonly HashSet<int> s_Buttons = new HashSet<int>(), s_ButtonsBefore = new HashSet<int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        public static void SetKey(KeyCode key, bool down) { if (down) s_Keys.Add(key); else s_Keys.Remove(key); }
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;
        public static void SetTouches(params Touch[] touches) => s_Touches = touches ?? new Touch[0];
        public static void SetMouseButton(int button, bool down) { if (down) s_Buttons.Add(button); else s_Buttons.Remove(button); }

        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_KeysBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_KeysBefore.Contains(key);
        /// <summary>
        /// An axis never set gives 0 here. Unity throws an ArgumentException for an axis name that
        /// is not defined in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetMouseButton(int button) => s_Buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => s_Buttons.Contains(button) && !s_ButtonsBefore.Contains(button);
        public static bool GetMouseButtonUp(int button) => !s_Buttons.Contains(button) && s_ButtonsBefore.Contains(button);
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];

        internal static void EndFrame()
        {
            s_KeysBefore.Clear();
            s_KeysBefore.UnionWith(s_Keys);
            s_ButtonsBefore.Clear();
            s_ButtonsBefore.UnionWith(s_Buttons);
        }

        internal static void ResetState()
        {
            s_Keys.Clear(); s_KeysBefore.Clear(); s_Buttons.Clear(); s_ButtonsBefore.Clear(); s_Axes.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public readonly int minLines, maxLines;
        public TextAreaAttribute() : this(3, 3) { }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.XR
{
    // A device named by LoadDeviceByName is loaded at the start of the next frame; XR can only be enabled with one loaded.
    public static class XRSettings
    {
        static string s_Pending;
        static bool s_Enabled;

        public static string loadedDeviceName { get; private set; } = "";
        public static bool enabled { get => s_Enabled; set => s_Enabled = value && loadedDeviceName != ""; }

        public static void LoadDeviceByName(string deviceName) => s_Pending = deviceName ?? "";

        internal static void ApplyPending()
        {
            if (s_Pending == null) return;
            loadedDeviceName = s_Pending.Equals("none", StringComparison.OrdinalIgnoreCase) ? "" : s_Pending;
            if (loadedDeviceName == "") s_Enabled = false;
            s_Pending = null;
        }

        internal static void ResetState() { s_Pending = null; s_Enabled = false; loadedDeviceName = ""; }
    }
}
