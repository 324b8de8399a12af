/*
 * The test a player is registered in, as the A/B-test backend gives it and as it is kept on the
 * device: the test's key, the player's variant and that variant's values. VariandDataAsDict reads
 * the values as the game config takes them: whole numbers as int, text as string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.Framework.Services.ABTest
{
    public class ABTestInstanceData
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        [JsonProperty(PropertyName = "variant")]
        public string Variant;

        [JsonProperty(PropertyName = "variantData")]
        public JObject VariantData;

        [JsonIgnore]
        public Dictionary<string, object> VariandDataAsDict
        {
            get
            {
                if (VariantData == null)
                    return null;

                var dict = new Dictionary<string, object>();
                foreach (var property in VariantData.Properties())
                {
                    var value = property.Value as JValue;
                    if (value == null)
                        dict[property.Name] = property.Value.ToString(Formatting.None);
                    else if (value.Type == JTokenType.Integer && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                        dict[property.Name] = (int)value;
                    else
                        dict[property.Name] = value.Value;
                }

                return dict;
            }
        }
    }
}
