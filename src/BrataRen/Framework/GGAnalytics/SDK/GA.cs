/*
 * The analytics SDK's entry point. Init checks the config, attaches the SDK to the scene and opens
 * the buffer (which sends what an earlier session left), then tracks the install once per device
 * and a login per start. Events go through the buffer to the collector; attribution goes straight
 * to its endpoint. The buffer is written on pause and quit and kicked again on resume.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public static class GA
    {
        // written once the install event is in the buffer
        private const string INSTALL_FILE_NAME = "ga_install_tracked";

        private const string REVENUE_EVENT_NAME = "revenue";

        private const string ATTRIBUTION_EVENT_NAME = "attribution";

        /// <summary>
        /// config, sceneAdapter and buffer are set by a valid Init and stay null before one.
        /// </summary>
        private static GAConfig config;

        private static SceneAdapter sceneAdapter;

        private static IBuffer buffer;

        public static bool IsValidConfig(GAConfig i_config)
        {
            // Each of the four strings must be non-empty.
            return i_config != null
                && !string.IsNullOrEmpty(i_config.ApplicationId)
                && !string.IsNullOrEmpty(i_config.ApplicationVersion)
                && !string.IsNullOrEmpty(i_config.AnalyticsEndpoint)
                && !string.IsNullOrEmpty(i_config.AttributionEndPoint);
        }

        public static void Init(GAConfig i_config)
        {
            if(!IsValidConfig(i_config))
            {
                Debug.LogWarning("[GA] Invalid config, analytics will not be initialized.");
                return;
            }

            // A repeated Init removes the old adapter's listeners and destroys its object, so
            // pause and quit reach only the new buffer.
            if(sceneAdapter != null)
            {
                sceneAdapter.RemoveListeners();
                Object.Destroy(sceneAdapter.gameObject);
            }

            config = i_config;
            sceneAdapter = new GameObject("GGAnalytics").AddComponent<SceneAdapter>().Configurate(config.Mode);
            sceneAdapter.AddListeners(OnPause, OnApplicationQuit);

            // ASYNC picks the queued buffer; any other type picks SyncBuffer.
            if(config.bufferType == BufferType.ASYNC)
            {
                buffer = new AsyncBuffer(config, sceneAdapter);
            }
            else
            {
                buffer = new SyncBuffer(config, sceneAdapter);
            }

            // With AsyncBuffer this only queues a SEND task, done a frame later.
            buffer.KickQueue();

            // Only the marker's existence is checked; it holds the app version.
            // DestroyAnalyticsData deletes it, so the next Init tracks an install again.
            if(!File.Exists(InstallFilePath))
            {
                Track(new Event(EventType.INSTALL, EventType.INSTALL.ToString().ToLower(), config, null));
                File.WriteAllText(InstallFilePath, config.ApplicationVersion);
            }

            // A login is tracked on every valid Init.
            Track(new Event(EventType.LOGIN, EventType.LOGIN.ToString().ToLower(), config, null));
        }

        public static void TrackEvent(string i_eventName, Dictionary<string, string> i_parameters = null)
        {
            Track(CreateEvent(EventType.EVENT, i_eventName, i_parameters));
        }

        public static void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            // This is null before a valid Init; then Amount stays unset and Track drops the null.
            Event revenueEvent = CreateEvent(EventType.REVENUE, REVENUE_EVENT_NAME, i_parameters);

            if(revenueEvent != null)
            {
                revenueEvent.Amount = i_amount;
            }

            Track(revenueEvent);
        }

        /// <summary>
        /// A revenue event for the game's server to send to the collector; it is not sent from here.
        /// </summary>
        public static object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            // Returned as object, and null when GA is not initialized.
            Event revenueEvent = CreateEvent(EventType.SERVER_REVENUE, REVENUE_EVENT_NAME, i_parameters);

            if(revenueEvent != null)
            {
                revenueEvent.Amount = i_amount;
            }

            return revenueEvent;
        }

        public static void TrackAttribution(string i_adId)
        {
            // Attribution is an ordinary EVENT named attribution whose only caller parameter is
            // adid; payload additions still join it.
            Event attributionEvent = CreateEvent(EventType.EVENT, ATTRIBUTION_EVENT_NAME, new Dictionary<string, string>
            {
                { "adid", i_adId }
            });

            if(attributionEvent == null)
            {
                return;
            }

            // Sent straight to the attribution endpoint, past the buffer, so the buffer neither
            // writes nor resends it. A failure is ignored, and success is logged only in DEBUG
            // mode.
            HTTPAdapter.SendAttribution(sceneAdapter, config, attributionEvent, () =>
            {
                if(config.Mode == Mode.DEBUG)
                {
                    Debug.Log("[GA] Attribution sent: " + i_adId);
                }
            }, () => {});
        }

        /// <summary>
        /// Drops the events not yet sent and what the SDK keeps on the device.
        /// </summary>
        public static void DestroyAnalyticsData()
        {
            // With no buffer (no valid Init yet), the stored buffer file is deleted directly.
            if(buffer != null)
            {
                buffer.DestroyBuffer();
            }
            else if(File.Exists(AbstractBuffer.FilePath))
            {
                File.Delete(AbstractBuffer.FilePath);
            }

            if(File.Exists(InstallFilePath))
            {
                File.Delete(InstallFilePath);
            }
        }

        private static string InstallFilePath
        {
            // The marker lives in the app's persistent data folder, which lasts across sessions.
            get { return Path.Combine(Application.persistentDataPath, INSTALL_FILE_NAME); }
        }

        private static Event CreateEvent(EventType i_type, string i_name, Dictionary<string, string> i_parameters)
        {
            // buffer is set only by a valid Init, so after an invalid config every event created
            // here is dropped with a warning.
            if(buffer == null)
            {
                Debug.LogWarning("[GA] Not initialized, event '" + i_name + "' is dropped.");
                return null;
            }

            return new Event(i_type, i_name, config, i_parameters);
        }

        private static void Track(Event i_event)
        {
            if(i_event == null)
            {
                return;
            }

            // In DEBUG mode each tracked event is logged with its type and name.
            if(config.Mode == Mode.DEBUG)
            {
                Debug.Log("[GA] Tracking " + i_event.Type + " '" + i_event.Name + "'.");
            }

            // Events arrive here only from Init or CreateEvent, both after config and buffer are
            // set, so neither is checked.
            buffer.Send(i_event);
        }

        private static void OnPause(bool i_paused)
        {
            // Going to the background writes the buffer at once; coming back queues a send of what
            // waits.
            if(i_paused)
            {
                buffer.Persist();
            }
            else
            {
                buffer.KickQueue();
            }
        }

        private static void OnApplicationQuit()
        {
            // Writes at once rather than through a queued task.
            buffer.Persist();
        }
    }
}
