// Stand-in for the Adjust attribution SDK (com.adjust.sdk, its Unity wrapper and native part),
// which cannot be had here: only the members the game calls. start() opens a session for the app
// token; trackEvent() records the event with its token and revenue. As the SDK does, the results
// come back on later frames to the GameObject named by the delegates' scene name, which calls the
// success delegate with the device's adid (kept in the data folder) or the failure delegate.
// Each session and event goes to the engine log; Sessions and Events hold them, for the tests;
// Engine.Reset clears them.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Verbose = 1, Info = 3 }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel = AdjustLogLevel.Info;
        internal string sceneName = "Adjust";
        internal Action<AdjustSessionSuccess> sessionSuccess;
        internal Action<AdjustSessionFailure> sessionFailure;
        internal Action<AdjustEventSuccess> eventSuccess;
        internal Action<AdjustEventFailure> eventFailure;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }

        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> callback, string sceneName = "Adjust") { sessionSuccess = callback; this.sceneName = sceneName; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> callback, string sceneName = "Adjust") { sessionFailure = callback; this.sceneName = sceneName; }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> callback, string sceneName = "Adjust") { eventSuccess = callback; this.sceneName = sceneName; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> callback, string sceneName = "Adjust") { eventFailure = callback; this.sceneName = sceneName; }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public class AdjustSessionSuccess { public string Adid { get; set; } public string Message { get; set; } }
    public class AdjustSessionFailure { public string Message { get; set; } }
    public class AdjustEventSuccess { public string Adid { get; set; } public string EventToken { get; set; } public string Message { get; set; } }
    public class AdjustEventFailure { public string Message { get; set; } }

    public class Adjust
    {
        /// <summary>The sessions started: app token and environment.</summary>
        public static readonly List<KeyValuePair<string, AdjustEnvironment>> Sessions = new List<KeyValuePair<string, AdjustEnvironment>>();

        /// <summary>The events the SDK took (token, revenue, currency).</summary>
        public static readonly List<AdjustEvent> Events = new List<AdjustEvent>();

        static AdjustConfig config;

        // a fresh device forgets the SDK's state
        static Adjust() { StandIns.Engine.Resetting += () => { config = null; Sessions.Clear(); Events.Clear(); }; }

        public static void start(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            if (string.IsNullOrEmpty(adjustConfig.appToken))
            {
                Debug.LogError("[Adjust]: Missing app token");
                Post(() => { if (config.sessionFailure != null) config.sessionFailure(new AdjustSessionFailure { Message = "Missing app token" }); });
                return;
            }
            Sessions.Add(new KeyValuePair<string, AdjustEnvironment>(adjustConfig.appToken, adjustConfig.environment));
            Debug.Log("[Adjust] session " + adjustConfig.appToken + " (" + adjustConfig.environment + ")");
            string adid = Adid();
            Post(() => { if (config.sessionSuccess != null) config.sessionSuccess(new AdjustSessionSuccess { Adid = adid, Message = "Session tracked" }); });
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (config == null || string.IsNullOrEmpty(config.appToken))
            {
                Debug.LogError("[Adjust]: SDK not started, event not tracked");
                return;
            }
            if (string.IsNullOrEmpty(adjustEvent.eventToken))
            {
                Debug.LogError("[Adjust]: Missing event token");
                Post(() => { if (config.eventFailure != null) config.eventFailure(new AdjustEventFailure { Message = "Missing event token" }); });
                return;
            }
            Events.Add(adjustEvent);
            Debug.Log("[Adjust] event " + adjustEvent.eventToken + (adjustEvent.revenue == null ? "" : " revenue " + adjustEvent.revenue + " " + adjustEvent.currency));
            string adid = Adid();
            Post(() => { if (config.eventSuccess != null) config.eventSuccess(new AdjustEventSuccess { Adid = adid, EventToken = adjustEvent.eventToken, Message = "Event tracked" }); });
        }

        // the device's adjust id, made at the first session and kept on the device
        static string Adid()
        {
            string file = Path.Combine(Application.persistentDataPath, "adjust_adid");
            if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            return File.ReadAllText(file);
        }

        // the native part answers through the scene: the callback runs on a later frame, on the
        // GameObject named by the delegates' scene name
        static void Post(Action callback)
        {
            GameObject receiver = GameObject.Find(config.sceneName);
            if (receiver == null) receiver = new GameObject(config.sceneName);
            AdjustReceiver messages = receiver.GetComponent<AdjustReceiver>();
            if (messages == null) messages = receiver.AddComponent<AdjustReceiver>();
            messages.pending.Enqueue(callback);
        }
    }

    public class AdjustReceiver : MonoBehaviour
    {
        internal readonly Queue<Action> pending = new Queue<Action>();

        void Update()
        {
            while (pending.Count > 0) pending.Dequeue()();
        }
    }
}
