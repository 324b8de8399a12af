/*
 * What an ad event carries to its listeners: the ad unit it is about and the network that served
 * it, plus the error, banner size or visibility for the events that have one.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Base payload for ad event listeners; the subclasses add an error text, a banner size or a
    /// visibility flag. Setters are internal, so code outside this assembly can read the values but
    /// not change them.
    /// </summary>
    public class AdEventData
    {
        /// <summary>
        /// Leaves the unit, network name and network data all null.
        /// </summary>
        public AdEventData() { }

        /// <summary>
        /// Network name and data default to null, so a caller giving only the unit gets an event
        /// with no network details.
        /// </summary>
        public AdEventData(AdUnitInfo adUnitInfo, string networkName = null, Dictionary<string, object> networkData = null)
        {
            this.adUnitInfo = adUnitInfo;
            this.networkName = networkName;
            this.networkData = networkData;
        }

        public AdUnitInfo adUnitInfo { get; internal set; }
        public string networkName { get; internal set; }
        public Dictionary<string, object> networkData { get; internal set; }
    }

    public class AdErrorEventData : AdEventData
    {
        public AdErrorEventData(AdUnitInfo adUnitInfo, string networkName, Dictionary<string, object> networkData, string error)
        : base(adUnitInfo, networkName, networkData)
        {
            this.error = error;
        }

        public string error { get; internal set; }
    }

    public class AdBannerShownEventData : AdEventData
    {
        /// <summary>
        /// Width and height are stored as given, with no check or conversion.
        /// </summary>
        public AdBannerShownEventData(AdUnitInfo adUnitInfo, string networkName, Dictionary<string, object> networkData, float width, float height)
        : base(adUnitInfo, networkName, networkData)
        {
            this.width = width;
            this.height = height;
        }

        public float width { get; internal set; }
        public float height { get; internal set; }
    }

    public class AdEventVisibilityData : AdEventData
    {
        /// <summary>
        /// Only the unit is passed on, so networkName and networkData stay null for visibility
        /// events.
        /// </summary>
        public AdEventVisibilityData(AdUnitInfo adUnitInfo, bool visible) : base(adUnitInfo)
        {
            this.visible = visible;
        }

        public bool visible { get; internal set; }
    }
}
