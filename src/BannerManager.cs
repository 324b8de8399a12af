/*
 * Shows a banner and requests an interstitial when a game starts, then at game end hides the
 * banner and shows a loaded interstitial after a short LeanTween delay. A PlayerPrefs flag, read
 * in Awake and set by removeBanners, turns all of this off for good; bannerActive keeps banner
 * create and destroy calls paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerManager : MonoBehaviour {
	public static float INTERSTITIAL_DELAY = 0.1f;

	private static bool bannerActive = false;
	private static bool bannersRemoved = false;

	void Awake() {
		// Read before the check below so a user who removed ads never initialises MdotM.
		if (PlayerPrefs.GetInt("adsDeleted") == 1) {
			bannersRemoved = true;
		}

		if (!BannerManager.isBannersRemoved()) {
			MdotMAndroid.init("YOUR_MDOTM_APP_KEY", 60, false, true);
		}
	}

	public static void removeBanners() {
		// Runs while the flag is still false, tearing down a banner already on screen.
		hideBanner();

		PlayerPrefs.SetInt("adsDeleted", 1);
		PlayerPrefs.Save();

		bannersRemoved = true;
	}

	public static bool isBannersRemoved() {
		return bannersRemoved;
	}

	public static void triggerGameStart() {
		if (!bannersRemoved) {
			showBanner();
			prepareInterstitial();
		}
	}

	public static void triggerGameEnd() {
		if (!bannersRemoved) {
			hideBanner();
			// Only an interstitial that has finished loading is shown; otherwise the game ends
			// without one.
			if (AdMobAndroid.isInterstitalReady()) {
				showInterstitial();
			}
		}
	}

	private static void prepareInterstitial() {
		if (!bannersRemoved) {
			AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
		}
	}

	private static void executeInterstitialShow() {
		AdMobAndroid.displayInterstital();
	}

	private static void showInterstitial() {
		if (!bannersRemoved) {
			LeanTween.delayedCall(INTERSTITIAL_DELAY, executeInterstitialShow);
		}
	}

	private static void showBanner() {
		if (!bannerActive && !bannersRemoved) {
			bannerActive = true;
			AdMobAndroid.createBanner("YOUR_ADMOB_BANNER_UNIT_ID", AdMobAndroidAd.smartBanner, AdMobAdPlacement.TopCenter);
		}
	}

	private static void hideBanner() {
		if (bannerActive) {
			bannerActive = false;
			AdMobAndroid.destroyBanner();
		}
	}

	public void onClickInterstitial(string network) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("network", network);
		AnalyticsManager.TrackEvent(AnalyticsManager.AnalyticEvent.click, parameters);
	}
}
