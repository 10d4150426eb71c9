// Stand-in for UnityEngine's Application, Time, Debug, Resources, attributes and the
// yield instructions (not Unity's code). The host sets persistentDataPath (and dataPath) before
// it starts; Debug prints one line a call to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Time changes only through Advance and Reset, which the frame loop and the host call; the
    /// other classes hold plain settable values or finish their work before returning.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Raised for every Debug line, as Unity does.</summary>
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        /// <summary>
        /// A writable field here; in Unity, persistentDataPath, dataPath and platform are
        /// read-only.
        /// </summary>
        public static string persistentDataPath = "data";
        public static string dataPath = ".";
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return persistentDataPath + "/cache"; } }
        public static bool runInBackground;
        public static int targetFrameRate = -1;

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(message);
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(message, "", type);
        }

        /// <summary>Loads a scene that a created asset bundle holds; null (and an error) when none does.</summary>
        public static AsyncOperation LoadLevelAsync(string name) { return AssetBundle.LoadScene(name); }
        /// <summary>
        /// Both calls load the same way and keep the current scene's objects, unlike Unity's
        /// non-additive load, which destroys them.
        /// </summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return AssetBundle.LoadScene(name); }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            unscaledDeltaTime = step;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(Str(message), LogType.Log); }
        /// <summary>
        /// The prefix reaches logMessageReceived too, while Unity passes the bare message.
        /// </summary>
        public static void LogWarning(object message) { Application.Log("Warning: " + Str(message), LogType.Warning); }
        public static void LogError(object message) { Application.Log("Error: " + Str(message), LogType.Error); }
        public static void LogException(Exception e)
        {
            Application.Log("Exception: " + e.GetType().Name + ": " + e.Message, LogType.Exception);
        }
        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads the Resources folder under Application.dataPath: the file "Resources/&lt;path&gt;"
        /// in the asset bundle text format, whose asset is named as the path's last part.
        /// </summary>
        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest { asset = Load(path), isDone = true };
        }

        public static Object Load(string path)
        {
            string file = System.IO.Path.Combine(Application.dataPath, "Resources", path);
            if (!System.IO.File.Exists(file)) return null;
            AssetBundle ab = AssetBundle.Parse(System.IO.File.ReadAllText(file), false);
            int slash = path.LastIndexOf('/');
            return ab == null ? null : ab.LoadAsset(path.Substring(slash + 1));
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
