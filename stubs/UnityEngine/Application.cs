// Stand-in for the Unity engine's Application class: the data folder is set by the host
// (or the environment variable GAME_DATA_DIR), the app's identity and the device's language and
// network come from the device stand-in (StandIns.Device); OpenURL and Quit go to its log.
using System;
using System.Globalization;
using System.IO;
using StandIns;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum StackTraceLogType { None, ScriptOnly, Full }
    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public static class Application
    {
        static string persistentPath;

        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                    persistentPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static string unityVersion { get { return "2018.4.0f1"; } }

        public static string version { get { return Device.VersionName; } }
        public static string identifier { get { return Device.PackageName; } }
        public static string bundleIdentifier { get { return Device.PackageName; } }
        public static string productName { get { return Device.ProductName; } }
        public static string companyName { get { return Device.CompanyName; } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        static readonly StackTraceLogType[] stackTraces = { StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly };
        public static void SetStackTraceLogType(LogType type, StackTraceLogType stackTrace) { stackTraces[(int)type] = stackTrace; }
        public static StackTraceLogType GetStackTraceLogType(LogType type) { return stackTraces[(int)type]; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = Device.Culture;
                if (culture.Name.StartsWith("zh", StringComparison.Ordinal))
                    return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string english = culture.TwoLetterISOLanguageName == "nb" || culture.TwoLetterISOLanguageName == "nn" ? "Norwegian" : CultureInfo.GetCultureInfo(culture.TwoLetterISOLanguageName).EnglishName;
                SystemLanguage lang;
                return Enum.TryParse(english, out lang) ? lang : SystemLanguage.Unknown;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return Device.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        // On Android OpenURL hands the URL to the system as a VIEW intent.
        public static void OpenURL(string url) { Device.StartActivity(new DeviceEntry { Kind = "intent", Action = "android.intent.action.VIEW", Data = url }); }

        public static void Quit()
        {
            Device.Record(new DeviceEntry { Kind = "quit" });
            Engine.QuitRequested = true;
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void LogMessage(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
    }
}
