/*
 * What the analytics SDK needs to know about the app: its id and version, the user's ids, the
 * payload extras added to every event (computed when the event is tracked), how events are
 * buffered, the mode, and the collector's endpoints.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System;
    using System.Collections.Generic;

    public class GAConfig
    {
        public string ApplicationId;

        public string ApplicationVersion;

        public string IDFA;

        public string UserUniqueId;

        public Dictionary<string, Func<string>> PayloadAdditions = new Dictionary<string, Func<string>>();

        public BufferType bufferType = BufferType.SYNC;

        public string AnalyticsEndpoint = "https://analytics.example/v1/event";

        public string AttributionEndPoint = "https://analytics.example/v1/attribution";

        public Mode Mode { get; private set; }

        public void SetIDFA(string i_idfa)
        {
            IDFA = i_idfa;
        }

        public void SetUserId(string i_userId)
        {
            UserUniqueId = i_userId;
        }

        public void SetMode(Mode i_mode)
        {
            Mode = i_mode;
        }
    }
}
