/*
 * Base class for request payloads sent by DoRESTPost, serialized under the camelCase names given
 * in its JsonProperty attributes.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Core
{
	public abstract class GGRESTBaseRequest : IValidatable
	{
		[JsonProperty(PropertyName = "requestTimestamp")]
		public long RequestTimestamp;

		[JsonProperty(PropertyName = "header")]
		public string Header;

		[JsonProperty(PropertyName = "appId")]
		public string AppID;

		[JsonProperty(PropertyName = "appVersion")]
		public string AppVersion;

		[JsonProperty(PropertyName = "userId")]
		public string UserID;

		[JsonProperty(PropertyName = "platform")]
		public string Platform;

		[JsonProperty(PropertyName = "segments")]
		public string Segments;

		[JsonProperty(PropertyName = "sdkVersion")]
		public string SDKVersion;

		/// <summary>
		/// Both constructors stamp RequestTimestamp from TimeUtils when the object is built, not
		/// when it is sent.
		/// </summary>
		protected GGRESTBaseRequest()
		{
			RequestTimestamp = TimeUtils.GetEpochTimestamp();
		}

		protected GGRESTBaseRequest(string i_appID, string i_appVersion, string i_userID, string i_platform, string i_segments)
		{
			RequestTimestamp = TimeUtils.GetEpochTimestamp();
			AppID = i_appID;
			AppVersion = i_appVersion;
			UserID = i_userID;
			Platform = i_platform;
			Segments = i_segments;
		}

		/// <summary>
		/// Neither constructor sets SDKVersion, so it must be assigned before this can pass; Header
		/// and Segments are not checked.
		/// </summary>
		public virtual bool Validate()
		{
			return !string.IsNullOrEmpty(AppID) && !string.IsNullOrEmpty(AppVersion) && !string.IsNullOrEmpty(UserID) && !string.IsNullOrEmpty(Platform) && !string.IsNullOrEmpty(SDKVersion);
		}
	}
}
