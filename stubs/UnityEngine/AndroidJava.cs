// Stand-in for the engine's bridge to Java on Android (AndroidJavaClass/AndroidJavaObject): the Java
// classes the game calls are answered from the device stand-in (StandIns.Device): the activity and its
// package info, the default locale, intents (started ones go to the device log), files and URIs,
// logcat, the advertising id. Any other class or member fails as JNI does, with an AndroidJavaException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIns;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        internal DeviceEntry intent;   // for android.content.Intent
        internal string path;          // for java.io.File and android.net.Uri

        public AndroidJavaObject(string className, params object[] args) : this(className, true)
        {
            switch (className)
            {
                case "android.content.Intent":
                    intent = new DeviceEntry { Kind = "intent" };
                    if (args.Length > 0 && args[0] is string) intent.Action = (string)args[0];
                    if (args.Length > 1 && args[1] is AndroidJavaObject) intent.Data = ((AndroidJavaObject)args[1]).path;
                    break;
                case "java.io.File":
                    path = string.Join("/", args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).path : "" + a));
                    break;
                case "java.lang.String":
                    path = args.Length > 0 ? "" + args[0] : "";
                    break;
                default:
                    throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
        }

        internal AndroidJavaObject(string className, bool known) { this.className = className; }

        public T Call<T>(string methodName, params object[] args) { return Java.Convert<T>(Java.Call(this, methodName, args)); }
        public void Call(string methodName, params object[] args) { Java.Call(this, methodName, args); }
        public T Get<T>(string fieldName)
        {
            object v;
            if (!fields.TryGetValue(fieldName, out v)) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
            return Java.Convert<T>(v);
        }
        public T CallStatic<T>(string methodName, params object[] args) { return Java.Convert<T>(Java.CallStatic(className, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Java.CallStatic(className, methodName, args); }
        public T GetStatic<T>(string fieldName) { return Java.Convert<T>(Java.GetStatic(className, fieldName)); }
        /// <summary>
        /// Dispose releases nothing here, unlike Unity's, which frees the object's global JNI
        /// reference.
        /// </summary>
        public void Dispose() { }
        public override string ToString() { return path ?? className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
            if (!Java.KnownClass(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }
    }

    static class Java
    {
        static readonly Dictionary<string, object> intentStatics = new Dictionary<string, object>
        {
            { "ACTION_SEND", "android.intent.action.SEND" }, { "ACTION_SENDTO", "android.intent.action.SENDTO" },
            { "ACTION_VIEW", "android.intent.action.VIEW" }, { "EXTRA_STREAM", "android.intent.extra.STREAM" },
            { "EXTRA_TEXT", "android.intent.extra.TEXT" }, { "EXTRA_SUBJECT", "android.intent.extra.SUBJECT" },
            { "EXTRA_EMAIL", "android.intent.extra.EMAIL" }, { "EXTRA_TITLE", "android.intent.extra.TITLE" },
            { "FLAG_GRANT_READ_URI_PERMISSION", 1 }, { "FLAG_ACTIVITY_NEW_TASK", 0x10000000 },
        };

        static readonly string[] classes =
        {
            "com.unity3d.player.UnityPlayer", "java.util.Locale", "android.content.Intent", "android.net.Uri",
            "android.util.Log", "com.google.android.gms.ads.identifier.AdvertisingIdClient",
        };

        internal static bool KnownClass(string name) { return classes.Contains(name); }

        static AndroidJavaObject Activity()
        {
            var a = new AndroidJavaObject("android.app.Activity", true);
            return a;
        }

        internal static object GetStatic(string cls, string field)
        {
            object v;
            if (cls == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return Activity();
            if (cls == "android.content.Intent" && intentStatics.TryGetValue(field, out v)) return v;
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + cls + "." + field);
        }

        internal static object CallStatic(string cls, string method, object[] args)
        {
            switch (cls + "." + method)
            {
                case "java.util.Locale.getDefault":
                    return new AndroidJavaObject("java.util.Locale", true);
                case "android.net.Uri.fromFile":
                    return new AndroidJavaObject("android.net.Uri", true) { path = "file://" + ((AndroidJavaObject)args[0]).path };
                case "android.net.Uri.parse":
                    return new AndroidJavaObject("android.net.Uri", true) { path = "" + args[0] };
                case "android.content.Intent.createChooser":
                    // The chooser shares the wrapped intent's entry, so a chooser title lands in
                    // that intent's own extras. On Android, createChooser returns a new
                    // ACTION_CHOOSER intent that carries the original one as an extra.
                    var chooser = new AndroidJavaObject("android.content.Intent", true) { intent = ((AndroidJavaObject)args[0]).intent };
                    if (args.Length > 1) chooser.intent.Extras["chooser"] = "" + args[1];
                    return chooser;
                case "android.util.Log.v": case "android.util.Log.d": case "android.util.Log.i":
                case "android.util.Log.w": case "android.util.Log.e": case "android.util.Log.wtf":
                    string line = method.ToUpperInvariant()[0] + "/" + args[0] + ": " + args[1];
                    Device.Logcat.Add(line);
                    return line.Length;
                case "com.google.android.gms.ads.identifier.AdvertisingIdClient.getAdvertisingIdInfo":
                    if (!Device.Online) throw new AndroidJavaException("java.io.IOException: Google Play services not available");
                    return new AndroidJavaObject("com.google.android.gms.ads.identifier.AdvertisingIdClient$Info", true);
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + cls + "." + method);
        }

        internal static object Call(AndroidJavaObject self, string method, object[] args)
        {
            switch (self.className + "." + method)
            {
                // The activity object itself is returned here, while on Android
                // getApplicationContext gives the separate Application context.
                case "android.app.Activity.getApplicationContext": return self;
                case "android.app.Activity.getPackageName": return Device.PackageName;
                case "android.app.Activity.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager", true);
                case "android.app.Activity.startActivity":
                    var intent = ((AndroidJavaObject)args[0]).intent;
                    Device.StartActivity(intent);
                    return null;
                case "android.content.pm.PackageManager.getPackageInfo":
                    if ("" + args[0] != Device.PackageName) throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + args[0]);
                    var info = new AndroidJavaObject("android.content.pm.PackageInfo", true);
                    info.fields["packageName"] = Device.PackageName;
                    info.fields["versionName"] = Device.VersionName;
                    info.fields["versionCode"] = Device.VersionCode;
                    return info;
                case "java.util.Locale.getLanguage": return Device.Language;
                case "java.util.Locale.getCountry": return Device.Country;
                case "java.util.Locale.toString": return Device.Language + "_" + Device.Country;
                case "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info.getId": return Device.AdvertisingId;
                case "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info.isLimitAdTrackingEnabled": return Device.LimitAdTracking;
                // setReadable changes no permission here and only reports whether the path exists;
                // on Android it changes the permission and returns whether that worked.
                case "java.io.File.setReadable": return File.Exists(self.path) || Directory.Exists(self.path);
                case "java.io.File.exists": return File.Exists(self.path) || Directory.Exists(self.path);
                case "java.io.File.getPath": case "java.io.File.getAbsolutePath": return self.path;
                case "android.net.Uri.toString": return self.path;
            }
            if (self.intent != null)
            {
                var i = self.intent;
                switch (method)
                {
                    case "setAction": i.Action = "" + args[0]; return self;
                    case "setType": i.Type = "" + args[0]; return self;
                    case "setData": i.Data = "" + args[0]; return self;
                    case "setDataAndType": i.Data = "" + args[0]; i.Type = "" + args[1]; return self;
                    case "setPackage": i.Extras["package"] = "" + args[0]; return self;
                    // Flags are dropped here, while on Android addFlags and setFlags store them on
                    // the Intent.
                    case "addFlags": case "setFlags": return self;
                    case "putExtra":
                        // An array extra is stored as its items joined by commas, so a two-item
                        // array gives "a,b". On Android, putExtra keeps the array itself.
                        var value = args[1] is Array ? string.Join(",", ((Array)args[1]).Cast<object>()) : "" + args[1];
                        i.Extras["" + args[0]] = value;
                        return self;
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + self.className + "." + method);
        }

        internal static T Convert<T>(object v)
        {
            if (v == null) return default(T);
            if (v is T) return (T)v;
            if (typeof(T) == typeof(string)) return (T)(object)v.ToString();
            return (T)System.Convert.ChangeType(v, typeof(T));
        }
    }
}
