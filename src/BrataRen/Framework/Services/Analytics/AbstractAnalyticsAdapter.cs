/*
 * Base for analytics adapters, sharing the readiness flag, the owning AnalyticsService reference,
 * a lazily created logger and helpers that copy settings from the "AnalyticsService" context.
 * Subclasses call SetConfigFromContext for each setting during Start and set isReady from the
 * combined result. AnalyticsService then reads IsReady to decide whether the whole service is
 * usable. Flags from ConfigOptions control whether a missing key or a null value counts as an
 * error.
 */
namespace BrataRen.Framework.Services.Analytics
{
    using System;
    using System.Collections.Generic;
    using Logger;

    public abstract class AbstractAnalyticsAdapter : IAnalyticsAdapter
    {
        protected readonly string CONTEXT_DOES_NOT_CONTAIN_MANDOTARY_X
            = "The context does not contain mandotary property '{0}'. Analytics Service will not be initialized.";

        protected readonly string CONTEXT_DOES_NOT_CONTAIN_A_VALID_X_TYPE_Y
            = "The context does not contain a valid {0}. It should be type of {1}.";

        protected AnalyticsService service;

        /// <summary>
        /// Set by subclasses in Start; stays false until then.
        /// </summary>
        protected bool isReady;

        private LogWriter _logger;

        /// <summary>
        /// Created on first use for the concrete runtime type, so each subclass logs under its own
        /// type.
        /// </summary>
        protected LogWriter logger
        {
            get
            {
                if(_logger == null)
                {
                    _logger = GGLogger.GetLogWriter(GetType());
                }

                return _logger;
            }
            private set {}
        }

        public abstract object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null);

        public abstract void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null);

        public abstract void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null);

        public abstract void AddConfigFromContext(string i_key, Func<string> i_data);

        public abstract void RemoveConfigFromContext(string i_key);

        public abstract void DestroyAnalyticsData();

        public abstract string GetImplementationId();

        public virtual void SetService(AnalyticsService i_service)
        {
            service = i_service;
        }

        public IAnalyticsService GetService()
        {
            return service;
        }

        public virtual void Start() {}

        public virtual void Awake() {}

        public virtual void Destroy() {}

        public bool IsReady()
        {
            return isReady;
        }

        /// <summary>
        /// A missing key returns false with a critical log when Required is set; otherwise it
        /// returns true and leaves i_configVar unchanged, so a preset default survives. A present
        /// key whose value is null or not a T returns false unless Nullable is set, in which case
        /// i_configVar becomes null. Any other value is assigned and true is returned. Example:
        /// Required with the key absent gives false.
        /// </summary>
        protected bool SetConfigFromContext<T>(ref T i_configVar, string i_contextKey, int i_options = 0)
            where T : class
        {
            Context.Context context = Context.Context.GetInstance();

            if(!context.ContainsData("AnalyticsService", i_contextKey))
            {
                if(CheckOption(i_options, ConfigOptions.Required))
                {
                    logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_MANDOTARY_X, i_contextKey));
                    return false;
                }

                return true;
            }

            T variable = context.GetData("AnalyticsService", i_contextKey) as T;

            if(variable == null && !CheckOption(i_options, ConfigOptions.Nullable))
            {
                logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_A_VALID_X_TYPE_Y, i_contextKey, typeof(T)));
                return false;
            }

            i_configVar = variable;

            return true;
        }

        /// <summary>
        /// Same steps as SetConfigFromContext, with T also constrained to IComparable.
        /// </summary>
        protected bool SetConfigEnumFromContext<T>(ref T i_configVar, string i_contextKey, int i_options = 0)
            where T : class, IComparable
        {
            Context.Context context = Context.Context.GetInstance();

            if(!context.ContainsData("AnalyticsService", i_contextKey))
            {
                if(CheckOption(i_options, ConfigOptions.Required))
                {
                    logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_MANDOTARY_X, i_contextKey));
                    return false;
                }

                return true;
            }

            T variable = context.GetData("AnalyticsService", i_contextKey) as T;

            if(variable == null && !CheckOption(i_options, ConfigOptions.Nullable))
            {
                logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_A_VALID_X_TYPE_Y, i_contextKey, typeof(T)));
                return false;
            }

            i_configVar = variable;

            return true;
        }

        /// <summary>
        /// True only when every bit of i_option is set in i_options. With options 3 (Required |
        /// Nullable), option 1 gives (3 &amp; 1) == 1, which is true; with options 2 it gives (2
        /// &amp; 1) == 0, which is false. An i_option of 0 is always true.
        /// </summary>
        protected static bool CheckOption(int i_options, int i_option)
        {
            return (i_options & i_option) == i_option;
        }
    }
}
