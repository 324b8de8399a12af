/*
 * Ad model enums: device type, publisher consent status and ad type. ConsentStatus here shares its
 * name with the one in BrataRen.Framework.Services.DataPolicy, so code that imports both namespaces
 * must qualify it.
 */
namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Device type for tablet {etc}
    /// </summary>
    public enum AdDeviceType
    {
        MOBILE,
        TABLET,
    }



    /// <summary>
    /// Indicates the status of publisher restricted data.
    /// </summary>
    public enum ConsentStatus
    {
        /// <summary>
        /// No consent value setted.
        /// </summary>
        Unknown,

        /// <summary>
        /// Not allowed to show ads
        /// </summary>
        Denied,

        /// <summary>
        /// Opt out for ads
        /// </summary>
        DoNotTrack,

        PotentialWhitelist,

        /// <summary>
        /// Allowed to show ads
        /// </summary>
        Consented
    }


    /// <summary>
    /// AdType
    /// </summary>
    public enum AdType
    {
        /// <summary>
        /// UNKOWN is first, so default(AdType) is UNKOWN.
        /// </summary>
        UNKOWN, BANNER, INTERSTITIAL, REWARDED_VIDEO
    }
}
