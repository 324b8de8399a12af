/*
 * One analytics event as the collector receives it (JSON): what happened, when, for which app and
 * user, with its parameters and the config's payload extras.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class Event
    {
        [JsonProperty("id")]
        public string Id;

        /// <summary>
        /// Written as the enum name, not its number.
        /// </summary>
        [JsonProperty("type"), JsonConverter(typeof(StringEnumConverter))]
        public EventType Type;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("ts")]
        public long Timestamp;

        [JsonProperty("app_id")]
        public string ApplicationId;

        [JsonProperty("app_version")]
        public string ApplicationVersion;

        [JsonProperty("user_id")]
        public string UserUniqueId;

        [JsonProperty("idfa")]
        public string IDFA;

        [JsonProperty("env")]
        public string Env;

        /// <summary>
        /// Left out of the JSON when null, so events without an amount omit the field.
        /// </summary>
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public int? Amount;

        [JsonProperty("params")]
        public Dictionary<string, string> Parameters;

        /// <summary>
        /// Lets Json.NET create an Event when reading one back from JSON.
        /// </summary>
        public Event() {}

        internal Event(EventType i_type, string i_name, GAConfig i_config, Dictionary<string, string> i_parameters)
        {
            // Gives 32 hex digits with no hyphens.
            Id = Guid.NewGuid().ToString("N");
            Type = i_type;
            Name = i_name;
            Timestamp = TimeUtils.GetEpochTimestamp();
            ApplicationId = i_config.ApplicationId;
            ApplicationVersion = i_config.ApplicationVersion;
            UserUniqueId = i_config.UserUniqueId;
            IDFA = i_config.IDFA;
            // PROD mode gives Production and any other mode gives Sandbox, written as the enum
            // name.
            Env = (i_config.Mode == Mode.PROD ? Environment.Production : Environment.Sandbox).ToString();

            // A copy, so later changes to the caller's dictionary do not reach the event; null
            // gives an empty dictionary.
            Parameters = i_parameters != null
                ? new Dictionary<string, string>(i_parameters)
                : new Dictionary<string, string>();

            if(i_config.PayloadAdditions != null)
            {
                foreach(KeyValuePair<string, Func<string>> addition in i_config.PayloadAdditions)
                {
                    // An addition never replaces a caller's parameter, and its function is called
                    // now. With params {level: 3} and additions for level and session, level stays
                    // 3 and session gets its function's current value.
                    if(!Parameters.ContainsKey(addition.Key))
                    {
                        Parameters[addition.Key] = addition.Value();
                    }
                }
            }
        }
    }
}
