/*
 * Constants of the A/B-test service: its SDK version, the key its registered test is kept under,
 * the backend's test states, and the handlers through which the API adapter answers the service
 * (the error handlers take the backend's error code and message).
 */
namespace BrataRen.Framework.Services.ABTest
{
    public static class ABTestServiceConsts
    {
        public const string SDK_VERSION = "1.0.0";

        public const string PERSISTENCY_KEY__REGISTERED_TEST = "abtest_registeredtest";

        public const string TEST_STATUS__RUNNING = "running";
        public const string TEST_STATUS__ENDED = "ended";

        public delegate void InternalRegisterSuccessHandler(RegisterResponse i_response);
        public delegate void InternalRegisterErrorHandler(int i_errorCode, string i_errorMessage);

        public delegate void InternalNotifyStatusSuccessHandler(NotifyStatusResponse i_response);
        public delegate void InternalNotifyStatusErrorHandler(int i_errorCode, string i_errorMessage);

        public delegate void InternalGetTestStatusSuccessHandler(GetTestStatusResponse i_response);
        public delegate void InternalGetTestStatusErrorHandler(int i_errorCode, string i_errorMessage);
    }
}
