/*
 * Global constants plus a decoration theme that defaults to none; this interstitial delay is
 * separate from BannerManager.INTERSTITIAL_DELAY.
 */
using UnityEngine;

public class Config {
	
	public enum DecorationThemeType {
		NONE,
		NEW_YEAR
	};
	
	public static Config.DecorationThemeType DECORATION_TYPE = Config.DecorationThemeType.NONE;
	
	public static readonly int CURRENT_VERSION = 17;
	public static readonly float DEFAULT_INTERSTITIAL_DELAY = 0.5f;
	public static readonly string APPSTORE_ID = "YOUR_APPSTORE_ID";
	public static readonly string PLAYSTORE_ID = "YOUR_PLAYSTORE_ID";
}
