/*
 * Holds the parsed result of one IP screening and turns its Action text into the client status
 * string the service uses. The adapter fills the public fields, and callers read ClientOFACStatus
 * rather than Action.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    public class CheckIPResponse : GGRESTBaseResponse
    {
        public bool ResponseStatus;
        public string Action;
        public string Reason;
        public string Detail;

        /// <summary>
        /// Derived on each read and kept out of JSON: "screen" gives "enabled", "reject" gives
        /// "blocked", "unknown" or any other text gives "error", and a null or empty Action gives
        /// "enabled", so the result is never null.
        /// </summary>
        [JsonIgnore]
        public string ClientOFACStatus
        {
            get
            {
                String clientOFACStatus = null;

                if (!String.IsNullOrEmpty(Action))
                {
                    switch (Action)
                    {
                        case "screen":
                            clientOFACStatus = "enabled";
                            break;
                        case "reject":
                            clientOFACStatus = "blocked";
                            break;
                        case "unknown":
                            clientOFACStatus = "error";
                            break;
                        default:
                            clientOFACStatus = "error";
                            break;
                    }
                }
                else
                {
                    clientOFACStatus = "enabled";
                }

                return clientOFACStatus;
            }
        }

        /// <summary>
        /// Checks if the CheckIPResponse is valid, containing the required variables not
        /// to be null or undefined.
        /// </summary>
        /// <returns>True when is a valid object, false otherwise.</returns>
        public override bool Validate()
        {
            // Adds a non-empty Action to the base checks, so a response with an empty Action fails
            // here even though ClientOFACStatus would report "enabled" for it.
            return base.Validate() &&
                   !String.IsNullOrEmpty(Action);
        }

        public override string CreateValidationString(string i_sharedS)
        {
            return string.Empty;
        }
    }
}
