// Stands in for the Unity engine's Application, Screen, Debug, Gizmos and the inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static string m_LoadedLevelName = "";
        internal static int m_LoadedLevel = -1;
        public static string loadedLevelName => m_LoadedLevelName;
        public static int loadedLevel => m_LoadedLevel;
        public static void LoadLevel(string name) => EngineLoop.RequestScene(name);
        public static void LoadLevel(int index) => EngineLoop.RequestScene(EngineLoop.SceneName(index));
        public static AsyncOperation LoadLevelAsync(string name) => EngineLoop.RequestScene(name);
        public static AsyncOperation LoadLevelAsync(int index) => EngineLoop.RequestScene(EngineLoop.SceneName(index));
        public static void Quit() { EngineLoop.QuitRequested = true; PlayerPrefs.Save(); }
        public static void OpenURL(string url) { EngineLoop.LastOpenedURL = url; Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Fixed in this stub, as isEditor is below; Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static string persistentDataPath
        {
            get { var p = Path.Combine(Path.GetDirectoryName(PlayerPrefs.FilePath), "persistent"); Directory.CreateDirectory(p); return p; }
        }
        /// <summary>
        /// Settable in this stub so a host or test can change it; Unity's property is read-only and
        /// reports the device's connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
    }

    public static class Screen
    {
        internal static int m_Width = 1280, m_Height = 720;
        public static int width => m_Width;
        public static int height => m_Height;
        /// <summary>
        /// Fixed at 160 here; Unity reports the screen's real dpi, or 0 when it can't be read.
        /// </summary>
        public static float dpi => 160f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) { m_Width = width; m_Height = height; fullScreen = fullscreen; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, Inherited = true)] public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
}
