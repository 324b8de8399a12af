/*
 * The fields every data-policy request carries besides the common ones: the device language.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Client.REST
{
    public abstract class GDPRRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;
    }
}
