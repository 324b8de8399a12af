// The stand-in for the Android device the game runs on: its settings (package, version, locale,
// network, ids; the host may set them, or the environment variables GAME_PACKAGE, GAME_VERSION,
// GAME_VERSION_CODE), and its log of what the app asked of the system: intents started (share, mail,
// view-URL), notifications scheduled and cancelled, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace StandIns
{
    public sealed class DeviceEntry
    {
        public string Kind;      // "intent", "notification", "notification-cancel", "quit"
        public string Action;    // an intent's action, e.g. android.intent.action.SEND
        public string Data;      // an intent's data URI; a notification's id
        public string Type;      // an intent's MIME type
        public float At;         // a notification's delay in seconds
        public Dictionary<string, string> Extras = new Dictionary<string, string>();

        public override string ToString()
        {
            var sb = new StringBuilder(Kind);
            if (Action != null) sb.Append(' ').Append(Action);
            if (Data != null) sb.Append(" data=").Append(Data);
            if (Type != null) sb.Append(" type=").Append(Type);
            if (Kind == "notification") sb.Append(" in=").Append(At.ToString(CultureInfo.InvariantCulture)).Append('s');
            foreach (var e in Extras) sb.Append(' ').Append(e.Key).Append('=').Append(e.Value);
            return sb.ToString();
        }
    }

    public static class Device
    {
        public static string PackageName = Environment.GetEnvironmentVariable("GAME_PACKAGE") ?? "com.example.game";
        public static string VersionName = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0";
        public static int VersionCode = int.Parse(Environment.GetEnvironmentVariable("GAME_VERSION_CODE") ?? "1", CultureInfo.InvariantCulture);
        public static string ProductName = "Game";
        public static bool Online = true;
        public static bool LimitAdTracking;
        // This machine's locale, unless the host sets another (a name such as "de-DE").
        public static string Locale;
        public static string AdvertisingId = new Guid(Hash("advertising-id").Substring(0, 32)).ToString();

        public static readonly List<DeviceEntry> Log = new List<DeviceEntry>();
        // What the app wrote with android.util.Log (logcat), kept apart from the console.
        public static readonly List<string> Logcat = new List<string>();

        public static IEnumerable<DeviceEntry> Intents { get { return Log.Where(e => e.Kind == "intent"); } }

        internal static CultureInfo Culture
        {
            get
            {
                var c = Locale != null ? CultureInfo.GetCultureInfo(Locale) : CultureInfo.CurrentCulture;
                return string.IsNullOrEmpty(c.Name) ? CultureInfo.GetCultureInfo("en-US") : c;
            }
        }

        internal static string Language { get { return Culture.TwoLetterISOLanguageName; } }
        internal static string Country
        {
            get { var c = Culture; try { return c.IsNeutralCulture ? "" : new RegionInfo(c.Name).TwoLetterISORegionName; } catch (ArgumentException) { return ""; } }
        }

        public static void Record(DeviceEntry entry)
        {
            Log.Add(entry);
            Console.Error.WriteLine("[device] " + entry);
        }

        internal static void StartActivity(DeviceEntry intent) { intent.Kind = "intent"; Record(intent); }

        // For the notification stand-ins: a local notification due after the delay, or its cancelling.
        public static void ScheduleNotification(int id, string title, string message, float delaySeconds)
        {
            var e = new DeviceEntry { Kind = "notification", Data = id.ToString(CultureInfo.InvariantCulture), At = delaySeconds };
            e.Extras["title"] = title;
            e.Extras["message"] = message;
            Record(e);
        }

        public static void CancelNotification(int id)
        {
            Record(new DeviceEntry { Kind = "notification-cancel", Data = id.ToString(CultureInfo.InvariantCulture) });
        }

        // The notifications scheduled and not cancelled since.
        public static IEnumerable<DeviceEntry> PendingNotifications
        {
            get
            {
                var pending = new Dictionary<string, DeviceEntry>();
                foreach (var e in Log)
                    if (e.Kind == "notification") pending[e.Data] = e;
                    else if (e.Kind == "notification-cancel") pending.Remove(e.Data);
                return pending.Values.ToArray();
            }
        }

        public static void Clear() { Log.Clear(); Logcat.Clear(); }

        static string Hash(string what)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + what)).Select(b => b.ToString("x2")));
        }
    }
}
