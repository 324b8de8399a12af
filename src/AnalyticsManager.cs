/*
 * Starts Flurry and Adjust sessions when the manager wakes and forwards enum-based events to
 * Flurry, where the enum member's name becomes the event name. A timed event is opened with
 * TrackTimedEvent and closed by EndTimedEvent with the same TimedEvent value.
 */
using System.Collections.Generic;
using com.adjust.sdk;

public class AnalyticsManager : ManagerBase<AnalyticsManager>
{
	public enum TimedEvent
	{
		game,
	}
	public enum AnalyticEvent
	{
		facebookBind,
		purchase,
		click,
	}

	void Awake () {
		TrackInstall();
	}

	public static void TrackInstall()
	{
		FlurryAndroid.onStartSession ("YOUR_FLURRY_API_KEY", false, false);

		IAdjust adjust = new AdjustAndroid();

		string appToken = "YOUR_ADJUST_APP_TOKEN";
		adjust.appDidLaunch(appToken, AdjustUtil.AdjustEnvironment.Production, "unity3.4.2", AdjustUtil.LogLevel.Error, false);
	}

	public static void TrackEvent(AnalyticEvent analyticEvent, Dictionary<string, string> parameters = null)
	{
		// A null dictionary selects the overload without parameters instead of sending an empty
		// set.
		if (parameters != null) {
			FlurryAndroid.logEvent (analyticEvent.ToString (), parameters, false);
		} else {
			FlurryAndroid.logEvent (analyticEvent.ToString (), false);
		}
	}

	public static void TrackTimedEvent(TimedEvent timedEvent, Dictionary<string, string> parameters = null)
	{
		// Differs from TrackEvent only by passing true as the last flag.
		if (parameters != null) {
			FlurryAndroid.logEvent (timedEvent.ToString (), parameters, true);
		} else {
			FlurryAndroid.logEvent (timedEvent.ToString (), true);
		}
	}

	public static void EndTimedEvent(TimedEvent timedEvent, Dictionary<string, string> parameters = null)
	{
		if (parameters != null) {
			FlurryAndroid.endTimedEvent (timedEvent.ToString (), parameters);
		} else {
			FlurryAndroid.endTimedEvent (timedEvent.ToString ());
		}
	}
}
