/*
 * Defines two analytics layers: a service that apps call to track events and revenue and to
 * publish implementation events, and adapters that each wrap one analytics implementation.
 * Adapters mirror the tracking calls, run their own Awake, Start and Destroy, report readiness and
 * an implementation id, and take context-backed config. SetService takes the concrete
 * AnalyticsService while GetService returns the interface. Revenue amounts are whole ints, and
 * server revenue events come back as plain object.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// Analytics interface that the analytics services should implement.
    /// </summary>
    public interface IAnalyticsService : IService
    {
        /// <summary>
        /// Create a revenue event which should be sent to ad network from server side.
        /// </summary>
        object CreateServerRevenueEvent(string i_implementation, int i_amount, Dictionary<string, string> i_parameters = null);

        /// <summary>
        /// Tracks the revenue
        /// </summary>
        void TrackRevenue(int amount, Dictionary<string, string> parameters = null);

        /// <summary>
        /// Tracks a custom event with its parameters.
        /// </summary>
        void TrackEvent(string eventName, Dictionary<string, string> eventData = null);

        /// <summary>
        /// Publishes an analytics event.
        /// </summary>
        void PublishEvent(AnalyticsImplementationEvent e);

        /// <summary>
        /// Clears stored analytics data; this is separate from Destroy, which releases the
        /// service's resources.
        /// </summary>
        void DestroyAnalyticsData();
    }



    /// <summary>
    /// Analytics adapter interface that the analytics adapter services should implement.
    /// </summary>
    public interface IAnalyticsAdapter
    {
        /// <summary>
        /// Set analytics service from plugin
        /// </summary>
        void SetService(AnalyticsService i_service);

        /// <summary>
        /// Get analytics service from plugin
        /// </summary>
        IAnalyticsService GetService();

        /// <summary>
        /// Creates an server revenue event that should be sent to ad network.
        /// </summary>
        object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null);

        /// <summary>
        /// Tracks the revenue
        /// </summary>
        void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null);

        /// <summary>
        /// Tracks a custom event with its parameters.
        /// </summary>
        void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null);

        /// <summary>
        /// Takes a Func&lt;string&gt; rather than a string, so the value is computed each time the
        /// adapter invokes it, not fixed when it is added.
        /// </summary>
        void AddConfigFromContext(string i_key, Func<string> i_data);

        /// <summary>
        /// Removes the entry by the same key that was passed to AddConfigFromContext.
        /// </summary>
        void RemoveConfigFromContext(string i_key);


        /// <summary>
        /// Starts the analytics service
        /// </summary>
        void Start();
        
        /// <summary>
        /// Awakes the analytics service
        /// </summary>
        void Awake();
        

        /// <summary>
        /// Destroys analytics service
        /// </summary>
        void Destroy();


        /// <summary>
        /// Controls if analytics implementation is ready
        /// </summary>
        bool IsReady();

        /// <summary>
        /// Returns analytics implementation id
        /// </summary>
        string GetImplementationId();


        /// <summary>
        /// Adapter-level counterpart of the service's DestroyAnalyticsData.
        /// </summary>
        void DestroyAnalyticsData();
    }
}
