// Stand-in for the MoPub SDK's MoPubManager: where the native SDK's callbacks arrive and are raised
// as static events. Callbacks posted by MoPubAndroid go through the main thread's loop (the
// engine's SynchronizationContext), so they reach the game on a later frame, as messages from the
// device's SDK do.
using System;
using System.Collections.Generic;
using System.Threading;

public class MoPubManager
{
    public static Action<string> OnSdkInitalizedEvent;

    public static Action<string, float, float, string, Dictionary<string, object>> OnAdLoadedEvent;
    public static Action<string, string, Dictionary<string, object>> OnAdFailedEvent;
    public static Action<string, string, Dictionary<string, object>> OnAdClickedEvent;
    public static Action<string, string, Dictionary<string, object>> OnAdExpandedEvent;
    public static Action<string, string, Dictionary<string, object>> OnAdCollapsedEvent;
    public static Action<string, bool> OnBannerVisibilityChangedEvent;

    public static Action<string, string, Dictionary<string, object>> OnInterstitialLoadedEvent;
    public static Action<string, string, string, Dictionary<string, object>> OnInterstitialFailedEvent;
    public static Action<string, string, Dictionary<string, object>> OnInterstitialShownEvent;
    public static Action<string, string, Dictionary<string, object>> OnInterstitialDismissedEvent;
    public static Action<string, string, Dictionary<string, object>> OnInterstitialExpiredEvent;
    public static Action<string, string, Dictionary<string, object>> OnInterstitialClickedEvent;

    public static Action<string, string, Dictionary<string, object>> OnRewardedVideoLoadedEvent;
    public static Action<string, string, string, Dictionary<string, object>> OnRewardedVideoFailedEvent;
    public static Action<string, string, string, Dictionary<string, object>> OnRewardedVideoFailedToPlayEvent;
    public static Action<string, string, Dictionary<string, object>> OnRewardedVideoShownEvent;
    public static Action<string, string, float, string, Dictionary<string, object>> OnRewardedVideoReceivedRewardEvent;
    public static Action<string, string, Dictionary<string, object>> OnRewardedVideoClosedEvent;
    public static Action<string, string, Dictionary<string, object>> OnRewardedVideoExpiredEvent;

    // The engine starting over is a new process: nobody listens to the SDK yet.
    static MoPubManager()
    {
        StandIns.Engine.Resetting += () =>
        {
            foreach (var field in typeof(MoPubManager).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
        };
    }

    /// <summary>Queues a callback of the native SDK for the main thread's next frame.</summary>
    internal static void Post(Action callback)
    {
        SynchronizationContext mainThread = SynchronizationContext.Current;
        if (mainThread == null)
        {
            throw new InvalidOperationException("MoPub: called outside the engine's main thread");
        }
        mainThread.Post(_ => callback(), null);
    }

    internal static void Raise<T1>(Action<T1> e, T1 a) { if (e != null) e(a); }
    internal static void Raise<T1, T2>(Action<T1, T2> e, T1 a, T2 b) { if (e != null) e(a, b); }
    internal static void Raise<T1, T2, T3>(Action<T1, T2, T3> e, T1 a, T2 b, T3 c) { if (e != null) e(a, b, c); }
    internal static void Raise<T1, T2, T3, T4>(Action<T1, T2, T3, T4> e, T1 a, T2 b, T3 c, T4 d) { if (e != null) e(a, b, c, d); }
    internal static void Raise<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> e, T1 a, T2 b, T3 c, T4 d, T5 f) { if (e != null) e(a, b, c, d, f); }
}
