namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// This is the base event object which proxies the AnalyticsService and Implementations.
    /// </summary>
    public class AnalyticsImplementationEvent
    {
        /// <summary>
        /// The type of the event.
        /// </summary>
        /// <value>The type.</value>
        public string type { get; internal set; }

        /// <summary>
        /// The data of the event from the Implementation.
        /// </summary>
        /// <value>The data.</value>
        public object data { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsImplementationEvent"/> class.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="data">Data.</param>
        public AnalyticsImplementationEvent(string type, object data)
        {
            this.type = type;
            this.data = data;
        }
    }
}
