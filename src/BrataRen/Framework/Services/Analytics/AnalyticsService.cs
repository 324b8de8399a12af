/*
 * Sends analytics calls out to a list of adapters, by default GramAnalyticsAdapter then
 * AdjustAdapter. The constructor hands itself to each adapter through SetService; Awake reads the
 * environment from the "AnalyticsService" context and wakes the adapters. Start requires the
 * persistency service, starts adapters in list order and marks the service ready only if every
 * adapter reports ready. Tracking and publishing are dropped with a critical log until then, while
 * configuration and server revenue creation work regardless. Adapters reach each other only
 * through PublishEvent and implementationEventDelegate.
 */
namespace BrataRen.Framework.Services.Analytics
{
    using System;
    using System.Collections.Generic;
    using Core;
    using Database;
    using Logger;
    using UnityEngine;
    using User;

    /// <summary>
    /// BrataRen.Framework.Services.Analytics.AnalyticsService.
    /// </summary>
    /// <description>
    /// Manager class used for Initializing Analytics Library.
    /// Uses a Context 'AnalyticsService' to hold Adapter Configs
    /// </description>
    public class AnalyticsService : AbstractService, IAnalyticsService
    {
        /// <summary>
        /// Marked as a dependency on the persistency service; adapters reach it through GetDB.
        /// </summary>
        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService db;

        private readonly List<IAnalyticsAdapter> implementations;

        private bool isReady;

        private bool analyticsDataDestroyed;

        /// <summary>
        /// A supplied list replaces the defaults entirely, and an empty list leaves no adapters, so
        /// Start then marks the service ready. SetService runs here, before Awake, so
        /// GramAnalyticsAdapter subscribes to implementationEventDelegate at construction.
        /// </summary>
        public AnalyticsService(List<IAnalyticsAdapter> implementations = null) : base(null)
        {
            if(implementations == null)
            {
                implementations = new List<IAnalyticsAdapter>()
                {
                    new GramAnalyticsAdapter(),
                    new AdjustAdapter()
                };
            }

            this.implementations = implementations;

            for(int i = 0, l = this.implementations.Count; i < l; i++)
            {
                this.implementations[i].SetService(this);
            }
        }

        /// <summary>
        /// Invoked by PublishEvent only when the service is ready; each subscriber receives every
        /// published event and filters by type.
        /// </summary>
        public event Action<AnalyticsImplementationEvent> implementationEventDelegate;

        /// <summary>
        /// Set in Awake; adapters read it during Start to choose debug or sandbox behaviour, so
        /// Awake must run first.
        /// </summary>
        public GGEnvironment environment { get; private set; }

        public bool IsReady()
        {
            return isReady;
        }

        public void Awake()
        {
            Context.Context context = Context.Context.GetInstance();

            // Without the context the adapters' Awake calls are skipped as well, and environment
            // keeps its default value.
            if(!context.HasContext("AnalyticsService"))
            {
                logger.Critical("The context 'AnalyticsService' is not defined. Analytics Service will not be initialized.");
                return;
            }

            if(context.ContainsData("AnalyticsService", "Environment"))
            {
                // The stored value must be a GGEnvironment, otherwise the unboxing cast throws.
                environment = (GGEnvironment)context.GetData("AnalyticsService", "Environment");
            }
            else
            {
                environment = GGEnvironment.PRODUCTION;
            }

            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                implementations[i].Awake();
            }
        }

        public void Start()
        {
            if(!ServiceLocator.Instance.HasService<IPersistencyService>())
            {
                logger.Critical("IPersistencyService is required for AnalyticsService. Please Boot this service first.");
                return;
            }

            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                IAnalyticsAdapter adapter = implementations[i];

                adapter.Start();

                // Stops at the first adapter that is not ready: later adapters are never started
                // and isReady stays false. Example: if GramAnalyticsAdapter lacks ApplicationId,
                // Adjust is not started and every tracking call is dropped.
                if(!adapter.IsReady())
                {
                    logger.Critical($"'{adapter.GetImplementationId()}' AnalyticsAdapter is not ready. Please check the Config.");
                    return;
                }
            }

            isReady = true;
        }

        public void Destroy()
        {
            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                implementations[i].Destroy();
            }
        }

        /// <summary>
        /// Not gated by readiness. Returns null for a null or empty id, an unknown id, or an
        /// adapter that itself returns null.
        /// </summary>
        public object CreateServerRevenueEvent(string i_implementation, int i_amount, Dictionary<string, string> i_parameters = null)
        {
            object evt = null;

            if(!string.IsNullOrEmpty(i_implementation))
            {
                IAnalyticsAdapter adapter = GetImplementationById(i_implementation);

                if(adapter != null)
                {
                    evt = adapter.CreateServerRevenueEvent(i_amount, i_parameters);
                }
            }

            return evt;
        }

        public void TrackRevenue(int amount, Dictionary<string, string> parameters = null)
        {
            if(!CheckIfReady())
            {
                return;
            }

            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                implementations[i].TrackRevenue(amount, parameters);
            }
        }

        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            if(!CheckIfReady())
            {
                return;
            }

            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                implementations[i].TrackEvent(eventName, eventData);
            }
        }

        /// <summary>
        /// Not gated by readiness, so payload additions can be registered before Start.
        /// </summary>
        public void AddConfigFromContext(string key, Func<string> data)
        {
            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                implementations[i].AddConfigFromContext(key, data);
            }
        }

        public void RemoveConfigFromContext(string key)
        {
            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                implementations[i].RemoveConfigFromContext(key);
            }
        }

        /// <summary>
        /// Also gated, so attribution callbacks that arrive before Start completes are lost.
        /// </summary>
        public void PublishEvent(AnalyticsImplementationEvent i_e)
        {
            if(!CheckIfReady())
            {
                return;
            }

            if(implementationEventDelegate != null)
            {
                implementationEventDelegate(i_e);
            }
        }

        public void DestroyAnalyticsData()
        {
            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                Debug.Log("------------------------------- delete 001");
                implementations[i].DestroyAnalyticsData();
            }
        }

        /// <summary>
        /// Linear search that returns the first adapter whose id matches exactly, or null.
        /// </summary>
        public IAnalyticsAdapter GetImplementationById(string i_id)
        {
            IAnalyticsAdapter implementation = null;

            for(int i = 0, l = implementations.Count; i < l; i++)
            {
                if(implementations[i].GetImplementationId() == i_id)
                {
                    implementation = implementations[i];
                    break;
                }
            }

            return implementation;
        }

        public IPersistencyService GetDB()
        {
            return db;
        }

        private bool CheckIfReady()
        {
            if(!isReady)
            {
                logger.Critical("You cannot use this service, because it is not ready. Please make sure that is properly booted.");
                return false;
            }

            return true;
        }
    }
}
