/*
 * Connects the analytics service to the static GA client. Start builds a GAConfig from app
 * settings, the user service and the "AnalyticsService" context, validates it and initializes GA;
 * tracking and revenue calls pass straight to GA. The adapter also subscribes to the service's
 * implementation events, so an Adjust attribution id is forwarded to GA at most once while a flag
 * stored in the persistency service stays set. Payload additions can be added or removed at
 * runtime through the same config object.
 */
namespace BrataRen.Framework.Services.Analytics
{
    using System.Collections.Generic;
    using Core;
    using Database;
    using GGAnalytics.SDK;
    using UnityEngine;
    using User;

    public class GramAnalyticsAdapter : AbstractAnalyticsAdapter
    {
        public const string IMPLEMENTATION_ID = "GramAnalytics";

        private const string ATTRIBUTION_SENT_DB_KEY = "AttributionSent";

        /// <summary>
        /// One config instance for the adapter's whole life; Add and RemoveConfigFromContext edit
        /// this same instance.
        /// </summary>
        private readonly GAConfig config = new GAConfig();

        public override void Start()
        {
            base.Start();

            // && short-circuits, so GA.IsValidConfig is skipped when reading the context fails.
            isReady = SetConfigFromContext() && GA.IsValidConfig(config);

            if(!isReady)
            {
                return;
            }

            GA.Init(config);
        }

        public override void Destroy()
        {
            // Passing null unsubscribes from the current service before the base class clears the
            // reference.
            SetService(null);
            base.Destroy();
        }

        /// <summary>
        /// Each non-null service gets the handler added; null removes it from the service held so
        /// far.
        /// </summary>
        public override void SetService(AnalyticsService i_service)
        {
            if(i_service != null)
            {
                i_service.implementationEventDelegate += OnImplementationEventReceived;
            }
            else if(service != null)
            {
                service.implementationEventDelegate -= OnImplementationEventReceived;
            }
            base.SetService(i_service);
        }

        public override void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            GA.TrackRevenue(i_amount, i_parameters);
        }

        public override void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null)
        {
            GA.TrackEvent(i_eventName, i_eventData);
        }

        public override object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            return GA.CreateServerRevenueEvent(i_amount, i_parameters);
        }

        public override void AddConfigFromContext(string i_key, System.Func<string> i_data)
        {
            // Adds or replaces the provider for a key; the function itself is kept, not its
            // current result.
            if(config.PayloadAdditions.ContainsKey(i_key))
            {
                config.PayloadAdditions[i_key] = i_data;
            }
            else
            {
                config.PayloadAdditions.Add(i_key, i_data);
            }
        }

        public override void RemoveConfigFromContext(string i_key)
        {
            if(config.PayloadAdditions.ContainsKey(i_key))
            {
                config.PayloadAdditions.Remove(i_key);
            }
        }

        private void OnImplementationEventReceived(AnalyticsImplementationEvent i_e)
        {
            if(i_e.type == AdjustAttributionEvent.TYPE)
            {
                IPersistencyService db = service.GetDB();

                // The flag reads as false when unset, so the first attribution is sent and every
                // later one, including repeats from both Adjust callbacks, is skipped.
                if(!db.GetBool(ATTRIBUTION_SENT_DB_KEY, false))
                {
                    GA.TrackAttribution((i_e as AdjustAttributionEvent).adId);

                    db.SetBool(ATTRIBUTION_SENT_DB_KEY, true, false);
                }
                else
                {
                    logger.Debug("Adjust attribution sent previously. Skipping resending.");
                }
            }
        }

        public override string GetImplementationId()
        {
            return IMPLEMENTATION_ID;
        }

        /// <summary>
        /// Values set before the context reads act as defaults: an absent context key leaves them
        /// in place and a present one overrides them. Example: with no "ApplicationVersion" key
        /// AppSettings.version stays, and with one the context value wins.
        /// </summary>
        public bool SetConfigFromContext()
        {
            // static constants

            config.ApplicationVersion = AppSettings.version;

            // user config

            if(ServiceLocator.Instance.HasService<IUserService>())
            {
                // IDFA and user id come from the user service only when it is registered; the
                // context keys "IDFA" and "UserUniqueId" can still override them.
                IUserService user = ServiceLocator.Instance.GetService<IUserService>();

                config.SetIDFA(user.GetIDFA());
                config.SetUserId(user.GetUserID());
            }

            // application config

            Context.Context context = Context.Context.GetInstance();

            if(!context.HasContext("AnalyticsService"))
            {
                logger.Critical("The context 'AnalyticsService' is not defined. Analytics Service will not be initialized.");
                return false;
            }

            if(!SetConfigFromContext(ref config.ApplicationId, "ApplicationId", ConfigOptions.Required))
            {
                return false;
            }

            if(!SetConfigFromContext(ref config.ApplicationVersion, "ApplicationVersion"))
            {
                return false;
            }

            if(!SetConfigFromContext(ref config.IDFA, "IDFA"))
            {
                return false;
            }

            if(!SetConfigFromContext(ref config.UserUniqueId, "UserUniqueId"))
            {
                return false;
            }

            // When "PayloadExtras" is present it replaces the whole PayloadAdditions dictionary,
            // dropping entries added earlier through AddConfigFromContext.
            if(!SetConfigFromContext(ref config.PayloadAdditions, "PayloadExtras"))
            {
                return false;
            }

            // Defaults to synchronous buffering; a present value must be a BufferType or the cast
            // throws.
            if(Context.Context.GetInstance().ContainsData("AnalyticsService", "BufferType"))
            {
                config.bufferType = (BufferType)Context.Context
                                                          .GetInstance()
                                                          .GetData("AnalyticsService", "BufferType");
            }
            else
            {
                config.bufferType = BufferType.SYNC;
            }

            // Reads service.environment, so SetService and AnalyticsService.Awake must have run;
            // development and test put GA in debug mode.
            config.SetMode(service.environment == GGEnvironment.DEVELOPMENT || service.environment == GGEnvironment.TEST
                           ? Mode.DEBUG
                           : Mode.PROD);

            return true;
        }

        public override void DestroyAnalyticsData()
        {
            Debug.Log("------------------------------- delete 002");
            GA.DestroyAnalyticsData();
        }
    }
}
