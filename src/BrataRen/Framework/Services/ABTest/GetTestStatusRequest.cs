/*
 * Asks the A/B-test backend whether the test the player was registered in still runs.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
    public class GetTestStatusRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;
    }
}
