/*
 * Reports ad events (impressions, clicks, failures to play, expiries) to analytics as an "ad"
 * event, with the extra parameters the game sets. Nothing is sent before an analytics service is
 * registered.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdUtility
    {
        private IAnalyticsService _analytics;
        private Dictionary<string, string> _extraParameters = new Dictionary<string, string>();

        public void RegisterProvider(IAnalyticsService provider)
        {
            _analytics = provider;
        }

        public void SetExtraAnalyticParameters(Dictionary<string, string> parameters)
        {
            _extraParameters = parameters ?? new Dictionary<string, string>();
        }

        public void TrackAdEvent(string action, string infoId, string networkName, Dictionary<string, object> networkData)
        {
            if (_analytics == null)
            {
                return;
            }

            var eventData = new Dictionary<string, string>(_extraParameters)
            {
                { "action", action },
                { "placement", infoId },
                { "network", networkName ?? string.Empty }
            };
            _analytics.TrackEvent("ad", eventData);
        }
    }
}
