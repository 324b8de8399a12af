/*
 * Schedules the game's reminders on the device, as the older NotificationManager did: when the app
 * pauses, one a day later and one seven days later (only while the NOTIFICATION setting is on);
 * when it comes back, the reminders still pending are cancelled. RegisterNotificationService puts
 * the scene object that hears the pauses in place (once) and cancels what an earlier run left.
 * The due times are kept in the database, so the cancelling works across runs.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.Services.Notifications
{
    public class NotificationProvider : INotification
    {
        private const string KEY_D1_TIMESTAMP = "n_day1timestamp";
        private const string KEY_D7_TIMESTAMP = "n_day7timestamp";
        private const int DAY1_ID = 1;
        private const int DAY7_ID = 7;

        private static readonly string[] BODY_1D = { "Your cubes missed you. Come back and play.", "Your cubes are waiting for you." };
        private const string BODY_7D = "Hey! Remember us? We missed you! Come back!";

        private NotificationListener _listener;

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            if (_listener != null)
            {
                UnityEngine.Object.Destroy(_listener.gameObject);
                _listener = null;
            }
        }

        public void RegisterNotificationService()
        {
            if (_listener == null)
            {
                var listenerObject = new GameObject("NotificationService");
                UnityEngine.Object.DontDestroyOnLoad(listenerObject);
                _listener = listenerObject.AddComponent<NotificationListener>();
                _listener.Provider = this;
            }
            CancelAll();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                CancelAll();
            }
            else if (GameServices.GetSettings().GetSettingBool(SettingsType.NOTIFICATION))
            {
                string body = BODY_1D[UnityEngine.Random.Range(0, BODY_1D.Length)];
                SendTimedNotification(DAY1_ID, body, TimeSpan.FromDays(1), KEY_D1_TIMESTAMP);
                SendTimedNotification(DAY7_ID, BODY_7D, TimeSpan.FromDays(7), KEY_D7_TIMESTAMP);
                GameServices.GetDB().PersistData();
            }
        }

        private void CancelAll()
        {
            CancelIfPending(DAY1_ID, KEY_D1_TIMESTAMP);
            CancelIfPending(DAY7_ID, KEY_D7_TIMESTAMP);
        }

        private void CancelIfPending(int id, string timestampKey)
        {
            if (GameServices.GetDB().GetLong(timestampKey, 0) > TimeUtils.GetEpochTimestamp())
            {
                ELANManager.CancelLocalNotification(id);
                GameServices.GetDB().SetLong(timestampKey, 0, true);
            }
        }

        private void SendTimedNotification(int id, string body, TimeSpan delay, string timestampKey)
        {
            ELANNotification localNotification = _listener.GetComponent<ELANNotification>();
            if (localNotification == null)
            {
                localNotification = _listener.gameObject.AddComponent<ELANNotification>();
            }
            localNotification.ID = id;
            localNotification.title = Application.productName;
            localNotification.fullClassName = "com.unity3d.player.UnityPlayerActivity";
            localNotification.message = body;
            localNotification.delay = (int)delay.TotalSeconds;
            localNotification.delayTypeTime = EnumTimeType.SecondInterval;
            localNotification.send();
            GameServices.GetDB().SetLong(timestampKey, TimeUtils.GetEpochTimestamp() + (long)delay.TotalSeconds, false);
        }

        private class NotificationListener : MonoBehaviour
        {
            public NotificationProvider Provider;

            private void OnApplicationPause(bool pauseStatus)
            {
                Provider.OnApplicationPause(pauseStatus);
            }
        }
    }
}
