namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// Defines the Event provided by Adjust when an attribution is come through.
    /// </summary>
    public class AdjustAttributionEvent : AnalyticsImplementationEvent
    {
        /// <summary>
        /// Constant of the implementation.
        /// </summary>
        public const string TYPE = "AdjustAttributionEvent";

        /// <summary>
        /// The adjust attribution ID is got.
        /// </summary>
        /// <value>The identifier.</value>
        public string adId { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdjustAttributionEvent"/> class.
        /// </summary>
        /// <param name="adId">Ad identifier.</param>
        public AdjustAttributionEvent(string adId) : base(TYPE, null)
        {
            this.adId = adId;
        }
    }
}
