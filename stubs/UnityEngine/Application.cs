// Stand-in for the Unity engine's Application class: the data folder is set by the host
// (or the environment variable GAME_DATA_DIR), the app's identity and the device's language and
// network come from the device stand-in (StandIns.Device); OpenURL and Quit go to its log.
using System;
using System.Globalization;
using System.IO;
using StandIns;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
    public enum StackTraceLogType { None }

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
            // Unity's persistentDataPath is read-only; this stub also lets the host set it.
            set { persistentPath = value; }
        }

        /// <summary>
        /// This always gives Android, whatever the host runs on, unlike Unity, which reports the
        /// real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string productName { get { return Device.ProductName; } }

        public static int targetFrameRate { get; set; } = -1;
        // The console log carries no stack traces.
        public static void SetStackTraceLogType(LogType type, StackTraceLogType stackTrace) { }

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

        /// <summary>
        /// Quit only records the request and raises a flag for the frame loop, while in Unity it
        /// ends the player.
        /// </summary>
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
