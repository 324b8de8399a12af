/*
 * One ad unit of the configuration: the device it serves, the tag the game asks for (infoId), the
 * network's ad unit id and the kind of ad.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public class AdUnitInfo
    {
        public readonly AdDeviceType deviceType;
        public readonly string infoId;
        public readonly string adUnitId;
        public readonly AdType adType;

        public AdUnitInfo(AdDeviceType deviceType, string infoId, string adUnitId, AdType adType)
        {
            this.deviceType = deviceType;
            this.infoId = infoId;
            this.adUnitId = adUnitId;
            this.adType = adType;
        }
    }
}
