/*
 * Internal REST constants: the response status field and its two values, an error callback shape,
 * and numeric result codes.
 */
namespace BrataRen.Framework.Core
{
    internal static class GGRESTConsts
    {    
        public const string PAYLOAD_KEY__RESPONSE_STATUS = "status";
        public const string PAYLOAD_KEY__RESPONSE_STATUS__SUCCESS = "ok";
        public const string PAYLOAD_KEY__RESPONSE_STATUS__ERROR = "error";

        /// <summary>
        /// Receives both the typed error and the raw response text, so a handler has the unparsed
        /// body alongside the error object.
        /// </summary>
        internal delegate void InternalAPIErrorHandler(GGRESTErrorResponse i_response, string i_rawResponse);

        /// <summary>
        /// These codes run from 10000 to 10008, and SDK-side request validation errors start at
        /// 11000, so the two ranges do not overlap.
        /// </summary>
        public static class CommonResponseCodes
        {
            public const int UNKNWOWN = 10000;
            public const int NOT_FOUND = 10001;
            public const int UNDER_MAINTENANCE = 10002;
            public const int COULD_NOT_CREATE_RESPONSE = 10003;
            public const int COULD_NOT_CREATE_JSON_RESPONSE = 10004;
            public const int COULD_NOT_READ_BODY = 10005;
            public const int INVALID_REQUEST = 10006;
            public const int INVALID_DATA = 10007;
            public const int ALREADY_FOUND = 10008;
        }

        public static class ErrorCodes
        {
            public const int GG_REST_API_REQUEST_PARAMETERS_NOT_VALID = 11000;
        }


    }
}
