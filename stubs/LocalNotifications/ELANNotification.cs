// Stand-in for the local-notification plugin the game's notifications go through (ELANNotification
// component, ELANManager): the device's notification system is not rebuilt, so a notification sent
// or cancelled is recorded in the Android device stand-in's log (StandIns.Device), with its id,
// title, message and delay in seconds. Only the members the game calls.
using StandIns;
using UnityEngine;

public enum EnumTimeType
{
    SecondInterval,
    MinuteInterval,
    HourInterval,
    DayInterval
}

public class ELANNotification : MonoBehaviour
{
    public int ID;
    public string title;
    public string message;
    public string fullClassName;
    public int delay;
    public EnumTimeType delayTypeTime = EnumTimeType.SecondInterval;

    public void send()
    {
        Device.ScheduleNotification(ID, title, message, delay * Seconds(delayTypeTime));
    }

    static float Seconds(EnumTimeType type)
    {
        switch (type)
        {
            case EnumTimeType.MinuteInterval: return 60f;
            case EnumTimeType.HourInterval: return 3600f;
            case EnumTimeType.DayInterval: return 86400f;
            default: return 1f;
        }
    }
}

public static class ELANManager
{
    public static void CancelLocalNotification(int id)
    {
        Device.CancelNotification(id);
    }
}
