/*
 * Supplies ad unit lists for the advertising service, pairing each ad tag and ad type with a unit
 * ID for mobile and tablet devices. Each getter builds a new list on every access, so a caller may
 * change the list it gets without affecting later reads.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.Advertising;

public static class MoPubAdConfig
{

    /// <summary>
    /// The INTERSTITIAL tag here is the one Game.StartGame passes to PrepareInterstitial.
    /// </summary>
    public static List<AdUnitInfo> IDs
    {
        get
        {
			return new List<AdUnitInfo>
			{
                //Device, AdTag, 						Ad Unit ID, 							Ad Type
                new AdUnitInfo(AdDeviceType.MOBILE, "REWARDED_VID", "YOUR_MOBILE_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO),
                new AdUnitInfo(AdDeviceType.MOBILE, "INTERSTITIAL", "YOUR_MOBILE_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL),
                new AdUnitInfo(AdDeviceType.MOBILE, "BANNER", "YOUR_MOBILE_BANNER_AD_UNIT_ID", AdType.BANNER),

                new AdUnitInfo(AdDeviceType.TABLET, "REWARDED_VID", "YOUR_TABLET_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO),
                new AdUnitInfo(AdDeviceType.TABLET, "INTERSTITIAL", "YOUR_TABLET_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL),
                new AdUnitInfo(AdDeviceType.TABLET, "BANNER", "YOUR_TABLET_BANNER_AD_UNIT_ID", AdType.BANNER)
			};
        }
    }
    /// <summary>
    /// Same devices and ad types as IDs, but keyed by the TestAdConfig tags instead of literal
    /// strings.
    /// </summary>
    public static List<AdUnitInfo> FacebookTestIDs
    {
        get
        {
            return new List<AdUnitInfo>
            {
                //Device, AdTag, 						Ad Unit ID, 							Ad Type
                new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.BANNER, "YOUR_MOBILE_TEST_BANNER_AD_UNIT_ID", AdType.BANNER),
                new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.INTERSTITIAL, "YOUR_MOBILE_TEST_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL),
                new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.REWARDED_VID, "YOUR_MOBILE_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO),

                new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.BANNER, "YOUR_TABLET_TEST_BANNER_AD_UNIT_ID", AdType.BANNER),
                new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.INTERSTITIAL, "YOUR_TABLET_TEST_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL),
                new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.REWARDED_VID, "YOUR_TABLET_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO)
            };
        }
    }

    
	/// <summary>
	/// A mutable static rather than a constant, so it can be switched at runtime; it starts out
	/// false.
	/// </summary>
	public static bool TestMode = false;	
}
