// Stands in for the Unity engine: Debug, Application, Screen, SystemInfo, Time, Resources, PlayerPrefs and attributes,
// with plain values of this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Writes to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        /// <summary>
        /// Unity draws the line in the Scene view for the given duration; this stub only prints the
        /// two ends and ignores color and duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { Console.WriteLine("Debug.DrawLine: " + start + " -> " + end); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        internal static readonly RuntimePlatform defaultPlatform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        internal static RuntimePlatform mPlatform = defaultPlatform;
        /// <summary>This process's own folder in the temp folder, removed when the process ends.</summary>
        static readonly string root = Path.Combine(Path.GetTempPath(), "unity-stand-in-" + Environment.ProcessId);

        static Application()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(root)) Directory.Delete(root, true); };
        }

        public static RuntimePlatform platform { get { return mPlatform; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string streamingAssetsPath { get { return Directory.CreateDirectory(Path.Combine(root, "StreamingAssets")).FullName; } }
        /// <summary>
        /// Unity keeps this folder between runs; here it lives under the per-process temp root, so
        /// it is deleted when the process exits.
        /// </summary>
        public static string persistentDataPath { get { return Directory.CreateDirectory(Path.Combine(root, "PersistentData")).FullName; } }

        /// <summary>
        /// Unity opens the address in the system browser; this stub only prints it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
    }

    /// <summary>This machine has no display of its own: a common desktop window.</summary>
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static float dpi { get { return 96f; } }
    }

    /// <summary>This machine; with no graphics device, the values Unity gives when it runs without graphics.</summary>
    public static class SystemInfo
    {
        internal static string mDeviceId; // set by the host (EngineHost.DeviceUniqueIdentifier)
        public static string deviceUniqueIdentifier { get { return mDeviceId ?? Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))); } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string processorType
        {
            get
            {
                var model = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name")) : null;
                return model != null ? model.Substring(model.IndexOf(':') + 1).Trim() : RuntimeInformation.ProcessArchitecture.ToString();
            }
        }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>Megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }

    public static class Time
    {
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float realtimeSinceStartup { get { return (float)(DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds; } }
    }

    /// <summary>Serves what the host registered (EngineHost.RegisterResource).</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static Object Load(string path) { return registered.TryGetValue(path, out var obj) ? obj : null; }
    }

    /// <summary>In memory. A key read as another type than it was set gives the default, as in Unity.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key) { return values.TryGetValue(key, out var v) && v is int i ? i : 0; }
        public static float GetFloat(string key) { return values.TryGetValue(key, out var v) && v is float f ? f : 0f; }
        public static string GetString(string key) { return values.TryGetValue(key, out var v) && v is string s ? s : ""; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        /// <summary>Nothing to write: the values live in memory.</summary>
        public static void Save() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }
}
