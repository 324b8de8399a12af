/*
 * Declares the A/B test contracts: a public service that reports test membership and loading
 * state, an internal API adapter for register, status-notify and status-query calls, and the
 * per-test hooks a game implements; then the service itself, which keeps the player's test on the
 * device and asks the backend at each start whether it still runs, or for a new one.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Util;

namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// WEAK is zero, so it is the policy when none is set.
    /// </summary>
    public enum EnumTestImplPolicy
    {
        WEAK,
        STRICT,
    }

    /// <summary>
    /// Each call takes a request plus separate success and error handlers, so its results come back
    /// through callbacks rather than return values.
    /// </summary>
    internal interface IABTestAPIAdapter
    {
        void Register (RegisterRequest i_request, ABTestServiceConsts.InternalRegisterSuccessHandler i_successHandler, ABTestServiceConsts.InternalRegisterErrorHandler i_errorHandler);
        void NotifyStatus(NotifyStatusRequest i_request, ABTestServiceConsts.InternalNotifyStatusSuccessHandler i_successHandler, ABTestServiceConsts.InternalNotifyStatusErrorHandler i_errorHandler);
        void GetTestStatus(GetTestStatusRequest i_request, ABTestServiceConsts.InternalGetTestStatusSuccessHandler i_successHandler, ABTestServiceConsts.InternalGetTestStatusErrorHandler i_errorHandler);
    }

    public interface IABTestService : IService
    {
        ABTestInstanceData GetRegisteredTest ();
        bool IsInABTest();
        bool IsABTestLoading();
        bool IsABTestLoaded();
        
        /// Auto success scenario, whatever network responds, you want to flow play by simulating success response. This method has effect when SDK not loading any A/B test now.
        bool ForceToExitCurrentTest();
    }
    
    public interface ITestImpl
    {
        /// Binds this player to the given test.
        string TestSlug { get; }
        
        /// <summary>
        /// Receives the test instance data after registration succeeds, while ExitTestHandler gets
        /// only the test key.
        /// </summary>
        void RegisterSuccessHandler (ABTestInstanceData i_testInstanceData);
        void ExitTestHandler (string i_testKey);
        
    }

    /// <summary>
    /// At Start the test kept on the device is the registered test at once, so the game config can
    /// apply it before the backend answers. The backend then says whether it still runs (else the
    /// player exits it and registers anew) or, with no test kept, which test the player takes part
    /// in. The flow ends with the register-success callback (a test), the register-fail callback
    /// (backend unreachable or refusing: a kept test stays), or neither (no test served), and then
    /// the boot-flow-completed callback.
    /// </summary>
    public class ABTestService : AbstractService, IABTestService
    {
        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistenceService;

        [ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;

        private readonly string appId;
        private readonly string appVersion;
        private readonly string platform;
        private readonly Action<ABTestInstanceData> onRegisterSuccess;
        private readonly Action<int, string> onRegisterFail;
        private readonly Action<string, string> onExitTest;
        private readonly Action onBootFlowCompleted;

        private IABTestAPIAdapter adapter;
        private ABTestInstanceData registeredTest;
        private bool isStarted;
        private EnumABFlowEndStatus flowEndStatus = EnumABFlowEndStatus.NONE;

        public ABTestService(string i_appId, string i_appVersion, string i_platform, Action<ABTestInstanceData> i_onRegisterSuccess, Action<int, string> i_onRegisterFail, Action<string, string> i_onExitTest, Action i_onBootFlowCompleted) : base(null)
        {
            appId = i_appId;
            appVersion = i_appVersion;
            platform = i_platform;
            onRegisterSuccess = i_onRegisterSuccess;
            onRegisterFail = i_onRegisterFail;
            onExitTest = i_onExitTest;
            onBootFlowCompleted = i_onBootFlowCompleted;
        }

        public void Awake()
        {
            adapter = new BrataRenABTestAPIAdapter();
        }

        public void Start()
        {
            var persistedTest = persistenceService.GetString(ABTestServiceConsts.PERSISTENCY_KEY__REGISTERED_TEST, null);
            registeredTest = string.IsNullOrEmpty(persistedTest) ? null : Json.Deserialize<ABTestInstanceData>(persistedTest);
            isStarted = true;

            if (registeredTest != null)
                checkRegisteredTest();
            else
                register();
        }

        public void Destroy()
        {
        }

        public ABTestInstanceData GetRegisteredTest()
        {
            return registeredTest;
        }

        public bool IsInABTest()
        {
            return registeredTest != null;
        }

        public bool IsABTestLoading()
        {
            return isStarted && flowEndStatus == EnumABFlowEndStatus.NONE;
        }

        public bool IsABTestLoaded()
        {
            return flowEndStatus != EnumABFlowEndStatus.NONE;
        }

        public bool ForceToExitCurrentTest()
        {
            if (IsABTestLoading())
                return false;

            if (registeredTest != null)
                exitTest();

            return true;
        }

        private void checkRegisteredTest()
        {
            var request = createRequest<GetTestStatusRequest>();
            request.TestKey = registeredTest.TestKey;

            call(() => adapter.GetTestStatus(request, i_response =>
            {
                if (i_response.TestStatus == ABTestServiceConsts.TEST_STATUS__RUNNING)
                {
                    logger.Info("A/B test \"" + registeredTest.TestKey + "\" still runs, variant " + registeredTest.Variant);
                    succeed();
                }
                else
                {
                    exitTest();
                    register();
                }
            }, fail));
        }

        private void register()
        {
            call(() => adapter.Register(createRequest<RegisterRequest>(), i_response =>
            {
                if (i_response.Test == null)
                {
                    logger.Info("No A/B test for this player");
                    endFlow(EnumABFlowEndStatus.SUCCESS);
                    return;
                }

                registeredTest = i_response.Test;
                persistenceService.SetString(ABTestServiceConsts.PERSISTENCY_KEY__REGISTERED_TEST, Json.Serialize(registeredTest), true);
                logger.Info("Registered in A/B test \"" + registeredTest.TestKey + "\", variant " + registeredTest.Variant);

                var request = createRequest<NotifyStatusRequest>();
                request.TestKey = registeredTest.TestKey;
                request.Variant = registeredTest.Variant;
                request.FlowEndStatus = EnumABFlowEndStatus.SUCCESS;
                call(() => adapter.NotifyStatus(request, i_notified => { }, (i_errorCode, i_errorMessage) => logger.Warning("A/B status not notified: " + i_errorCode + " " + i_errorMessage)));

                succeed();
            }, fail));
        }

        // A call the adapter refuses (no shared secret in the context) ends the flow as an error.
        private void call(Action i_adapterCall)
        {
            try
            {
                i_adapterCall();
            }
            catch (GGException e)
            {
                fail(e.ErrorCode, e.Message);
            }
        }

        private void exitTest()
        {
            var testKey = registeredTest.TestKey;
            registeredTest = null;
            persistenceService.Remove(ABTestServiceConsts.PERSISTENCY_KEY__REGISTERED_TEST);
            persistenceService.PersistData();
            logger.Info("Exited A/B test \"" + testKey + "\"");

            if (onExitTest != null)
                onExitTest(testKey, null);
        }

        private void succeed()
        {
            flowEndStatus = EnumABFlowEndStatus.SUCCESS;
            if (onRegisterSuccess != null)
                onRegisterSuccess(registeredTest);
            endFlow(EnumABFlowEndStatus.SUCCESS);
        }

        private void fail(int i_errorCode, string i_errorMessage)
        {
            logger.Warning("A/B test flow failed: " + i_errorCode + " " + i_errorMessage);
            flowEndStatus = EnumABFlowEndStatus.FAIL;
            if (onRegisterFail != null)
                onRegisterFail(i_errorCode, i_errorMessage);
            endFlow(EnumABFlowEndStatus.FAIL);
        }

        private void endFlow(EnumABFlowEndStatus i_status)
        {
            flowEndStatus = i_status;
            if (onBootFlowCompleted != null)
                onBootFlowCompleted();
        }

        private T createRequest<T>() where T : GGRESTBaseRequest, new()
        {
            return new T
            {
                AppID = appId,
                AppVersion = appVersion,
                UserID = userService.GetUserID(),
                Platform = platform,
                SDKVersion = ABTestServiceConsts.SDK_VERSION
            };
        }
    }
}
