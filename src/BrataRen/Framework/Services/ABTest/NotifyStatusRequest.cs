/*
 * Tells the A/B-test backend how the player's flow for a test ended (its variant applied on the
 * device).
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
    public class NotifyStatusRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        [JsonProperty(PropertyName = "variant")]
        public string Variant;

        [JsonProperty(PropertyName = "flowEndStatus")]
        public EnumABFlowEndStatus FlowEndStatus;
    }
}
