/*
 * Keeps a numbered catalogue of error message templates and turns codes into exceptions with
 * readable messages. GGCoreErrors holds the built-in codes 10000–10009 and their templates.
 * GGErrorRepository copies these into its own map on the first Start, which GetErrorMessage
 * triggers on first use, and it also accepts further codes from callers. GGExceptionHelper looks a
 * code up in the repository, fills the {0} slot with string.Format and wraps the text in a
 * GGException that carries the code and, when one is given, the original exception.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace BrataRen.Framework.Core
{
    public static class GGCoreErrors {
        /// <summary>
        /// Built-in codes run from 10000 to 10009. Start registers them through the same duplicate
        /// check that custom codes pass through, so a caller's own codes must stay clear of this
        /// range.
        /// </summary>
        public const int GENERIC_EXCEPTION = 10000;

        // ERROR REPOSITORY EXCEPTIONS
        public const int SERVICE_PARAMETERS_ARE_NOT_SET_IN_CONTEXT__ERROR_CODE = 10001;
        public const int SERVICE_NOT_INITIALIZED_OR_NOT_FOUND = 10002;
        public const int SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND = 10003;
        public const int SDK_NOT_CONFIGURED_PROPERLY_TO_RUN = 10004;
        public const int SDK_SUB_CONTEXT_CANNOT_BE_VALIDATED = 10005;
        public const int PARAMETERS_CANNOT_BE_VALIDATED = 10006;
        public const int SERVICE_ADAPTER_IS_NOT_READY = 10007;
        public const int SERVICE_ADAPTER_GENERIC_ERROR = 10008;
        public const int HTTP_ADAPTER_EXCEPTION = 10009;

        /// ERROR MAP
        public static readonly Dictionary<int, string> ERROR_MESSAGE_MAP = new Dictionary<int, string>
        {
            // ERROR MESSAGES..
            {GENERIC_EXCEPTION, "An exception occured! Details: {0}"},
            {SERVICE_PARAMETERS_ARE_NOT_SET_IN_CONTEXT__ERROR_CODE, "Context parameters are not configured properly for service \"{0}\"."},
            {SERVICE_NOT_INITIALIZED_OR_NOT_FOUND, "Somebody is trying to access \"{0}\" but service key not found or service is not ready yet."},
            {SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND, "Service has dependency to \"{0}\" but cannot dependent service is null or not initialized."},
            {SDK_NOT_CONFIGURED_PROPERLY_TO_RUN, "Service SDK \"{0}\" is not properly configured. Breaking the service initialization."},
            {SDK_SUB_CONTEXT_CANNOT_BE_VALIDATED, "Service SDK sub context cannot be validated. Details: {0}"},
            {PARAMETERS_CANNOT_BE_VALIDATED, "Cannot validate parameters passed. Details: {0}"},
            {SERVICE_ADAPTER_IS_NOT_READY, "Service communication adapter is not ready yet for service \"{0}\""},
            {SERVICE_ADAPTER_GENERIC_ERROR, "An exception occured during service adapter remote call. (details: \"{0}\")"},
            {HTTP_ADAPTER_EXCEPTION, "Exception occured during http adapter remote call. (details: \"{0}\")"}
        };
    }

    public static class GGErrorRepository {
        /// <summary>
        /// Reserved for failures of registration itself. RegisterError refuses it as a user code,
        /// so this code only ever reports a registration error.
        /// </summary>
        public const int ERROR_REPOSITORY_CANNOT_REGISTER = 99999;
        
        private static bool flagStarted = false;

        /// <summary>
        /// Holds every registered code, defaults and custom alike. Entries are only ever added
        /// here, never replaced or removed.
        /// </summary>
        private static readonly Dictionary<int, string> errorRepo = new Dictionary<int, string>();

        public static void Start() {
            if (!flagStarted) {
                //REGISTER DEFAULT ERRORS
                foreach (var errorKey in GGCoreErrors.ERROR_MESSAGE_MAP.Keys) {
                    // Goes through the checked RegisterError, so if a caller has already
                    // registered a built-in code before Start, this call throws.
                    RegisterError(errorKey, GGCoreErrors.ERROR_MESSAGE_MAP[errorKey]);
                }
                
                //UPDATE FLAG
                flagStarted = true;
            }
        }

        /// <summary>
        /// REGISTER ERRORS
        /// </summary>
        /// <param name="i_errorMap"></param>
        public static void RegisterError(Dictionary<int, string> i_errorMap) {
            // A null or empty map throws rather than doing nothing. Otherwise entries are added
            // one at a time, so any entries processed before a failing one stay registered.
            if (i_errorMap != null && i_errorMap.Count > 0) {
                foreach (var errorKey in i_errorMap.Keys) {
                    RegisterError(errorKey, i_errorMap[errorKey]);
                }
            }
            else
                throw GGExceptionHelper.CreateException(ERROR_REPOSITORY_CANNOT_REGISTER, "Cannot register error to repository. Reason: Invalid parameters...");
        }

        public static void RegisterError(int i_errorCode, String i_errorMessage) {
            // Rejects zero or negative codes and null or empty messages. For example,
            // RegisterError(0, "x") throws with code 99999.
            if (i_errorCode <= 0 || string.IsNullOrEmpty(i_errorMessage))
                throw GGExceptionHelper.CreateException(ERROR_REPOSITORY_CANNOT_REGISTER, "Cannot register error to repository. Reason: Invalid parameters...");
            // A duplicate code throws instead of overwriting the existing entry. 99999 is also
            // refused even though it is never in the map.
            if (errorRepo.ContainsKey(i_errorCode) || i_errorCode == ERROR_REPOSITORY_CANNOT_REGISTER)
                throw GGExceptionHelper.CreateException(ERROR_REPOSITORY_CANNOT_REGISTER, "Cannot register error to repository. Reason: Error code already registered...");
            else
                errorRepo[i_errorCode] = i_errorMessage;
        } //METHOD - END

        /// <summary>
        /// Starts the repository on the first call, then returns the template for the code, or null
        /// when the code is unknown. Callers test for null or empty to choose a fallback text.
        /// </summary>
        public static string GetErrorMessage(int i_errorCode) {
            //CHECK STARTED
            if (!flagStarted)
                Start();

            return errorRepo.ContainsKey(i_errorCode) ? errorRepo[i_errorCode] : null;
        }

        public static bool IsStarted() {
            return flagStarted;
        }
    }

    /// GG EXCEPTION CLASS 
    public class GGException : Exception {
        public readonly int ErrorCode;

        /// <summary>
        /// Holds the wrapped exception. It is stored only here, because base(i_message) leaves
        /// InnerException null.
        /// </summary>
        public readonly Exception RootException;

        /// CONSTRUCTOR
        public GGException(int i_errorCode, string i_message, Exception i_rootException = null) : base(i_message) {
            ErrorCode = i_errorCode;
            RootException = i_rootException;
        } //CONSTRUCTOR - END
    }

    public static class GGExceptionHelper {
        /// <summary>
        /// Creates exception with basic message
        /// </summary>
        /// <param name="i_errorCode"></param>
        /// <param name="i_source"></param>
        /// <param name="i_args"></param>
        /// <returns></returns>
        public static GGException CreateException(int i_errorCode, Type i_source, params string[] i_args) {
            // Takes the template from the repository and appends the source type's name before
            // formatting.
            return new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_source, i_args));
        }

        /// <summary>
        /// Creates exception with repositied error message
        /// </summary>
        /// <param name="i_errorCode"></param>
        /// <param name="i_exception"></param>
        /// <param name="i_args"></param>
        /// <returns></returns>
        public static GGException CreateException(int i_errorCode, Exception i_exception, params string[] i_args) {
            // Uses the repository template but the explicit-message formatter, so no source is
            // appended. With no args, the root exception's Message fills {0}:
            // HTTP_ADAPTER_EXCEPTION with the message "timeout" gives [10009] Exception occured
            // during http adapter remote call. (details: "timeout").
            return new GGException(i_errorCode, CreateErrorMessage(i_errorCode, GGErrorRepository.GetErrorMessage(i_errorCode), i_args != null && i_args.Length > 0 ? i_args : new string[] { i_exception.Message }), i_exception);
        }

        /// <summary>
        /// Creates exception for an explicit error message 
        /// </summary>
        /// <param name="i_errorCode"></param>
        /// <param name="i_message"></param>
        /// <param name="i_args"></param>
        /// <returns></returns>
        public static GGException CreateException(int i_errorCode, string i_message, params string[] i_args) {
            // The caller's text is used as given and never looked up, so this overload works even
            // before the repository has started. The repository uses it for its own errors.
            return new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_message, i_args));
        }

        /// <summary>
        /// ERROR MESSAGE CREATOR
        /// </summary>
        /// <param name="i_errorCode"></param>
        /// <param name="i_source"></param>
        /// <param name="i_args"></param>
        /// <returns></returns>
        public static string CreateErrorMessage(int i_errorCode, Type i_source, params string[] i_args) {
            //GET MESSAGE FIRST
            var message = GGErrorRepository.GetErrorMessage(i_errorCode);

            // An unknown code skips formatting and returns the fallback at the end, dropping any
            // args.
            if (!string.IsNullOrEmpty(message)) {
                //BUILD MESSAGE..
                var msgBuilder = new StringBuilder();
                msgBuilder.Append("[").Append(i_errorCode).Append("] ");
                msgBuilder.Append(message);
                // The source is appended before string.Format runs, so the format applies to the
                // whole built string.
                msgBuilder.Append(i_source != null ? " [source:" + i_source.FullName + "]" : " [source:undefined_source]"); //ADDING SOURCE..

                //CHECK ARGS.
                var builderStr = msgBuilder.ToString();
                if (i_args != null && i_args.Length > 0) {
                    // Runs only when args are given, so without args a {0} placeholder stays in
                    // the text as is. Code 10002 with source A.Foo and arg "Auth" gives [10002]
                    // Somebody is trying to access "Auth" but service key not found or service is
                    // not ready yet. [source:A.Foo].
                    builderStr = string.Format(builderStr, i_args);
                }

                return builderStr;
            }

            return "[" + i_errorCode + "] [message_not_defined]";
        }

        /// <summary>
        /// ERROR MESSAGE CREATOR - WITH EXPLICIT ERROR MESSAGE..
        /// </summary>
        /// <param name="i_errorCode"></param>
        /// <param name="i_message"></param>
        /// <param name="i_args"></param>
        /// <returns></returns>
        public static string CreateErrorMessage(int i_errorCode, string i_message, params string[] i_args) {
            //BUILD MESSAGE..
            var msgBuilder = new StringBuilder();
            msgBuilder.Append("[" + i_errorCode + "] ");
            // Formats only when args exist. A null or empty message falls back to a marker
            // followed by the args list, so code 7 with args a and b gives [7]
            // [message_not_defined] [args:a, b].
            msgBuilder.Append(!string.IsNullOrEmpty(i_message) ? (i_args != null && i_args.Length > 0 ? string.Format(i_message, i_args) : i_message) : " [message_not_defined] " + getArgsStr(i_args));

            return msgBuilder.ToString();
        }

        /// <summary>
        /// Joins args as [args:a, b], with a comma and a space between items. Returns an empty
        /// string for null or no args.
        /// </summary>
        private static string getArgsStr(string[] i_args) {
            var result = string.Empty;

            if (i_args != null && i_args.Length > 0) {
                result = "[args:";
                for (var i = 0; i < i_args.Length; i++) {
                    result += i_args[i];
                    if (i < i_args.Length - 1)
                        result += ", ";
                }
                result += "]";
            }

            return result;
        }
    }
}
