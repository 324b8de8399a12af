/*
 * Declares the A/B test contracts: a public service that reports test membership and loading
 * state, an internal API adapter for register, status-notify and status-query calls, and the
 * per-test hooks a game implements.
 */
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
    
}
