// Stand-in for UnityEngine (Unity engine): Application, Screen, SystemInfo and Debug.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string persistent, streaming, data, tempCache;
        static string ensured;

        // the build is the Android player (UNITY_ANDROID)
        public static RuntimePlatform platform => RuntimePlatform.Android;

        // Set by the start (or a test) before any project type reads it; the folder is created on first use.
        public static string persistentDataPath
        {
            get
            {
                string p = persistent ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
                if (p != ensured)
                {
                    Directory.CreateDirectory(p);
                    ensured = p;
                }
                return p;
            }
            set => persistent = Trim(value);
        }

        public static string streamingAssetsPath
        {
            get => streaming ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            set => streaming = Trim(value);
        }

        public static string dataPath
        {
            get => data ?? Trim(AppContext.BaseDirectory);
            set => data = Trim(value);
        }

        public static string temporaryCachePath
        {
            get => tempCache ?? Path.Combine(Path.GetTempPath(), "standin-cache");
            set => tempCache = Trim(value);
        }

        public static string version { get; set; } = "1.0";
        public static bool runInBackground { get; set; }

        // Set by Quit; the start's loop stops when it sees it.
        public static bool quitRequested;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            quitRequested = true;
        }

        static string Trim(string p) => p?.TrimEnd('/', '\\');
    }

    public static class Screen
    {
        // The setter turns the screen at once.
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; }
    }

    public static class SystemInfo
    {
        static string idPath, id;

        // A random id kept in a file under persistentDataPath, so it stays the same for that folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "standin-device-id");
                lock (typeof(SystemInfo))
                {
                    if (path == idPath) return id;
                    string value = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    if (value.Length == 0)
                    {
                        value = Guid.NewGuid().ToString("N");
                        File.WriteAllText(path, value);
                    }
                    idPath = path;
                    id = value;
                    return id;
                }
            }
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    // Writes to stderr with a level prefix; safe from any thread; silent while logEnabled is false.
    public class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        static readonly Logger logger = new Logger();
        static readonly object gate = new object();

        public static ILogger unityLogger => logger;

        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);
        public static void LogException(Exception exception) => Write("exception", exception);

        static void Write(string level, object message)
        {
            if (!logger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            lock (gate) Console.Error.WriteLine("[" + level + "] " + text);
        }
    }
}
