/*
 * Schedules two local reminder notifications whenever the app pauses or quits, and cancels them
 * when the app starts or resumes. Their fire times are loaded from DB when the instance is created
 * and written back after scheduling, so CancelAll can tell whether a reminder is still pending.
 * The reminders use id 1 for 24 hours and id 7 for 7 days, and are sent through the
 * ELANNotification component on the same GameObject.
 */
using UnityEngine;
using System;
using BrataRen.Utility;

public class NotificationManager : ManagerBase<NotificationManager>
{
    private const string KEY_D1_TIMESTAMP = "n_day1timestamp";
    private const string KEY_D7_TIMESTAMP = "n_day7timestamp";

    private long day1timestamp = DB.getLong (KEY_D1_TIMESTAMP);
    private long day7timestamp = DB.getLong (KEY_D7_TIMESTAMP);

    private NotificationManager ()
    {
        _instance = this;
    }

    private static string[] BODY_1D = {"Your cubes missed you. Come back and play.", "Your cubes are waiting for you."};
    private static string BODY_7D = "Hey! Remember us? We missed you! Come back!";
    static bool isPlaying = false;

    public static void setPlaying (bool i_isPlaying)
    {
        isPlaying = i_isPlaying;
    }

    #region Unity Callbacks

    void Start ()
    {
        CancelAll ();
    }

    void ClearBadge ()
    {
    }

    void CancelAll ()
    {
        // Only a reminder whose stored time is still in the future is cancelled; a past time means
        // it has already fired.
        if (day1timestamp > Tool.getTime ()) {
            ELANManager.CancelLocalNotification (1);
            day1timestamp = 0;
        }
        if (day7timestamp > Tool.getTime ())
        {
            ELANManager.CancelLocalNotification (7);
            day7timestamp = 0;
        }
    }

    void OnApplicationQuit ()
    {
        if (isPlaying) {
            isPlaying = false;
        }
        send1dNotification ();
        send7dNotification ();
        DB.setLong (KEY_D1_TIMESTAMP, day1timestamp);
        DB.setLong (KEY_D7_TIMESTAMP, day7timestamp);
    }

    void send1dNotification ()
    {
        // Random.Range with int arguments excludes the upper bound, so the index is 0 or 1.
        string body = BODY_1D [UnityEngine.Random.Range (0, BODY_1D.Length)];
        DateTime dateT = DateTime.Now.AddHours (24);
        day1timestamp = Tool.GetTimestampFromDateTime (dateT);
        int id = 1;
        sendTimedNotification (dateT, body, id);
    }

    void send7dNotification ()
    {

        string body = BODY_7D;
        DateTime dateT = DateTime.Now.AddDays (7);
        day7timestamp = Tool.GetTimestampFromDateTime(dateT);
        int id = 7;
        sendTimedNotification (dateT, body, id);
    }

    void sendTimedNotification (DateTime targetTime, string body, int id)
    {
        ELANNotification localNotification = transform.GetComponent<ELANNotification> ();
        localNotification.ID = id;
        localNotification.title = "Play 1010!";
        localNotification.fullClassName = "com.unity3d.player.UnityPlayerActivity";
        localNotification.message = body;
        // The delay is the number of seconds from now, roughly 86400 for the 1-day reminder and
        // 604800 for the 7-day reminder.
        localNotification.delay = (int)targetTime.Subtract (DateTime.Now).TotalSeconds;
        localNotification.delayTypeTime = EnumTimeType.SecondInterval;
        localNotification.send ();
    }

    #endregion

    #region events

    /// <summary>
    /// A pause schedules the reminders just like quitting does, and resuming cancels them again.
    /// </summary>
    void OnApplicationPause (bool pauseStatus)
    {
        if (pauseStatus)
            OnApplicationQuit ();
        else {
            CancelAll ();
        }
    }

    #endregion
}
