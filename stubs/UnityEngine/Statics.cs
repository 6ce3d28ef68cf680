// Stand-in for Unity's static services: Debug, Application, Screen, SystemInfo, Input, PlayerPrefs, Random and
// Camera. Not the real engine: facts come from this machine, and input is set by the player or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum KeyCode { None = 0, C = 99 }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);

        static void Write(object message, LogType type, string stackTrace = "")
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        static readonly Assembly s_Game = typeof(Application).Assembly;
        static string s_DataPath;

        /// <summary>The folder for the game's saved data; settable in the stand-in.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                    persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
                return s_DataPath;
            }
            // Unity's persistentDataPath is read-only; here it can be set, which also creates the
            // folder and makes PlayerPrefs reload from the new place.
            set { s_DataPath = Directory.CreateDirectory(value).FullName; PlayerPrefs.s_Values = null; }
        }

        public static string productName => s_Game.GetCustomAttribute<AssemblyProductAttribute>().Product;
        public static string version => s_Game.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        /// <summary>
        /// Made from the product name here, while Unity returns the bundle identifier set in the
        /// player settings.
        /// </summary>
        public static string identifier => "com." + productName.Replace(" ", "");
        public static string unityVersion => "stand-in";
        public static bool runInBackground { get; set; }

        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, while Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        static string Cpu(string key) =>
            File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").Where(l => l.StartsWith(key)).Select(l => l.Split(':')[1].Trim()).FirstOrDefault() : null;

        public static string deviceModel => RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceType => "Null";
        public static string graphicsDeviceVendor => "Unity Technologies";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int supportedRenderTargetCount => 1;
        public static int maxTextureSize => 16384;
        public static string processorType => Cpu("model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => (int)double.Parse(Cpu("cpu MHz") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        public static Vector3 acceleration { get; set; }
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        /// <summary>Stand-in only: holds the key down for the next frame.</summary>
        public static void PressKey(KeyCode key) => s_KeysDown.Add(key);
    }

    /// <summary>Kept in a file under persistentDataPath, written on each Set.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values => s_Values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out string v) ? int.Parse(v) : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out string v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : 0;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();
        public static void InitState(int seed) => s_Random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned, while Unity's float
        /// Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }

        /// <summary>The camera tagged MainCamera, made once if there is none.</summary>
        public static Camera main
        {
            get
            {
                // Unity returns null when no camera is tagged MainCamera; this stub builds an
                // orthographic one at z = -10 instead.
                var camera = GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
                if (camera != null) return camera;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                go.transform.position = new Vector3(0, 0, -10);
                camera = go.AddComponent<Camera>();
                camera.orthographic = true;
                camera.orthographicSize = 5;
                return camera;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Treats every camera as orthographic, unrotated and looking along +z, while Unity
            // also handles perspective cameras and rotation.
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * w, c.y + (position.y / Screen.height * 2 - 1) * h, c.z + position.z);
        }
    }
}
