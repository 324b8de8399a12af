/*
 * Connects the analytics service to the Adjust SDK. Start reads the app and event tokens from the
 * "AnalyticsService" context, picks sandbox or production from the service environment, registers
 * session and event callbacks and starts Adjust. Revenue arrives in hundredths and is converted to
 * a decimal amount with a currency taken from the parameters. Custom events are tracked only
 * through names mapped to Adjust tokens. Each successful session or event callback publishes the
 * Adjust ad id through the service as an AdjustAttributionEvent for other adapters.
 */
namespace BrataRen.Framework.Services.Analytics
{
    using System.Collections.Generic;
    using com.adjust.sdk;
    using BrataRen.Framework.Core;

    public class AdjustAdapter : AbstractAnalyticsAdapter
    {
        public const string IMPLEMENTATION_ID = "Adjust";

        private string appToken;

        private string revenueEventToken;

        private string attributionEventToken;

        /// <summary>
        /// Maps service event names to Adjust event tokens; TrackEvent ignores any name not in it.
        /// </summary>
        private Dictionary<string, string> customEventTokenMap; // a way to extend event names

        private const string PARAMETER__ISO_CURRENCY_CODE = "isoCurrencyCode";

        public override void Start()
        {
            base.Start();

            // On failure Adjust is never started, and AnalyticsService stops starting any later
            // adapters.
            isReady = SetConfigFromContext();

            if(!isReady)
            {
                return;
            }

            AdjustEnvironment adjustEnvironment;

            // Development and test share the sandbox with verbose logging; any other environment,
            // including the default PRODUCTION, reports to production.
            if(service.environment == GGEnvironment.DEVELOPMENT || service.environment == GGEnvironment.TEST)
            {
                adjustEnvironment = AdjustEnvironment.Sandbox;
            }
            else
            {
                adjustEnvironment = AdjustEnvironment.Production;
            }

            AdjustConfig adjustConfig = new AdjustConfig(appToken, adjustEnvironment);

            adjustConfig.setLogLevel(adjustEnvironment == AdjustEnvironment.Sandbox
                                     ? AdjustLogLevel.Verbose
                                     : AdjustLogLevel.Info);

            adjustConfig.setSessionSuccessDelegate(OnAdjustSessionSuccessDelegate, IMPLEMENTATION_ID);
            adjustConfig.setSessionFailureDelegate(OnAdjustSessionFailureDelegate, IMPLEMENTATION_ID);
            adjustConfig.setEventSuccessDelegate(OnAdjustEventSuccessDelegate, IMPLEMENTATION_ID);
            adjustConfig.setEventFailureDelegate(OnAdjustEventFailureDelegate, IMPLEMENTATION_ID);

            Adjust.start(adjustConfig);
        }

        public override void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            AdjustEvent adjustEvent = new AdjustEvent(revenueEventToken);

            // The amount is in hundredths, so 499 becomes 4.99 in the currency chosen by
            // getIsoCurrencyCode.
            adjustEvent.setRevenue(i_amount / 100f, getIsoCurrencyCode(i_parameters));

            Adjust.trackEvent(adjustEvent);
        }

        /// <summary>
        /// Builds the same revenue event as TrackRevenue but returns it instead of tracking it, so
        /// the caller can forward it.
        /// </summary>
        public override object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            AdjustEvent adjustEvent = new AdjustEvent(revenueEventToken);

            adjustEvent.setRevenue(i_amount / 100f, getIsoCurrencyCode(i_parameters));

            return adjustEvent;
        }

        public override void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null)
        {
            // The map is null when the context lacked its key; both that case and an unmapped name
            // only log at debug level. The event is built from the mapped token alone.
            if(customEventTokenMap == null || !customEventTokenMap.ContainsKey(i_eventName))
            {
                logger.Debug($"Event '{i_eventName}' is not defined for this adapter.");
                return;
            }

            AdjustEvent adjustEvent = new AdjustEvent(customEventTokenMap[i_eventName]);

            Adjust.trackEvent(adjustEvent);
        }

        public override void AddConfigFromContext(string i_key, System.Func<string> i_data)
        {
            // adjust does not support it
        }

        public override void RemoveConfigFromContext(string i_key)
        {
            // adjust does not support it
        }

        private void OnAdjustSessionSuccessDelegate(AdjustSessionSuccess i_obj)
        {
            logger.Debug("We got adjust adid via session. Publishing event through proxy.");

            // Published through GetService, which drops it unless the service is ready;
            // GramAnalyticsAdapter listens for this type.
            GetService().PublishEvent(new AdjustAttributionEvent(i_obj.Adid));
        }

        private void OnAdjustSessionFailureDelegate(AdjustSessionFailure i_obj)
        {
            logger.Debug("Ad ID cannot be retrieved because session failed.");
        }

        private void OnAdjustEventSuccessDelegate(AdjustEventSuccess i_obj)
        {
            logger.Debug("We got adjust adid via event. Publishing event through proxy.");

            // Same publish as the session path, so one ad id can arrive more than once; the
            // receiver keeps its own sent flag.
            GetService().PublishEvent(new AdjustAttributionEvent(i_obj.Adid));
        }

        private void OnAdjustEventFailureDelegate(AdjustEventFailure i_obj)
        {
            logger.Debug("Ad ID cannot be retrieved because event failed.");
        }

        /// <summary>
        /// Falls back to "USD" when parameters are null or lack "isoCurrencyCode"; a present value
        /// is returned as is, even if empty.
        /// </summary>
        private string getIsoCurrencyCode(Dictionary<string, string> i_parameters)
        {
            bool parametersAreDefined = i_parameters != null;
            bool parametersContainsCurrencyCode = parametersAreDefined
                && i_parameters.ContainsKey(PARAMETER__ISO_CURRENCY_CODE);

            if(parametersContainsCurrencyCode)
            {
                return i_parameters[PARAMETER__ISO_CURRENCY_CODE];
            }

            return "USD";
        }

        public override string GetImplementationId()
        {
            return IMPLEMENTATION_ID;
        }

        /// <summary>
        /// Only the app token is Required; the other settings may be missing and then leave their
        /// fields as they were, which is null on a fresh adapter. A present setting of the wrong
        /// type fails the whole start.
        /// </summary>
        private bool SetConfigFromContext()
        {
            Context.Context context = Context.Context.GetInstance();

            if(!context.HasContext("AnalyticsService"))
            {
                logger.Critical("The context 'AnalyticsService' is not defined. Analytics Service will not be initialized.");
                return false;
            }

            // application config

            if(!SetConfigFromContext(ref appToken, "AdjustAppToken", ConfigOptions.Required))
            {
                return false;
            }

            if(!SetConfigFromContext(ref revenueEventToken, "AdjustRevenueEventToken"))
            {
                return false;
            }

            if(!SetConfigFromContext(ref attributionEventToken, "AdjustAttributionEventToken"))
            {
                return false;
            }

            if(!SetConfigFromContext(ref customEventTokenMap, "AdjustCustomEventTokenMap"))
            {
                return false;
            }

            return true;
        }


        public override void DestroyAnalyticsData()
        {
            // nothing
        }
    }
}
