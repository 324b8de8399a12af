/*
 * Defines the base shape of REST replies and the error reply type. Subclasses supply
 * CreateValidationString, which validateAPIResponse hashes and compares with Header; the base
 * Validate only demands a non-empty Status.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Core
{
	public abstract class GGRESTBaseResponse : IValidatable
	{
		[JsonProperty(PropertyName = "responseTimestamp")]
		public long ResponseTimestamp;

		[JsonProperty(PropertyName = "header")]
		public string Header;

		[JsonProperty(PropertyName = "status")]
		public string Status;

		public abstract string CreateValidationString(string i_sharedS);

		protected GGRESTBaseResponse()
		{
		}

		protected GGRESTBaseResponse(string i_header, string i_status)
		{
			Header = i_header;
			Status = i_status;
		}

		public virtual bool Validate()
		{
			return !string.IsNullOrEmpty(Status);
		}
	}

	public class GGRESTErrorResponse : GGRESTBaseResponse
	{
		[JsonProperty(PropertyName = "errorCode")]
		public int ErrorCode;

		[JsonProperty(PropertyName = "errorMessage")]
		public string ErrorMessage;

		[JsonProperty(PropertyName = "additionalPayload")]
		public string AdditionalPayload;

		public GGRESTErrorResponse()
				: base()
		{

		}

		public GGRESTErrorResponse(string i_header, string i_status, int i_erorCode, string i_errorMessage, string i_additionalPayload)
				: base(i_header, i_status)
		{
			ErrorCode = i_erorCode;
			ErrorMessage = i_errorMessage;
			AdditionalPayload = i_additionalPayload;
		}

		public override string CreateValidationString(string i_sharedS)
		{
			//Error response is always viable as it does not have a header

			return null;
		}

		/// <summary>
		/// An error reply also needs an ErrorCode of 0 or more and a non-empty ErrorMessage on top
		/// of the Status check.
		/// </summary>
		public override bool Validate()
		{
			return base.Validate() && ErrorCode >= 0 && !string.IsNullOrEmpty(ErrorMessage);
		}
	}
}
