/*
 * Final state of an A/B test flow, with explicit values 0 to 3; NONE also means the flow is still
 * running.
 */
namespace BrataRen.Framework.Services.ABTest
{
    public enum EnumABFlowEndStatus
    {
        NONE    = 0, // Default value and also it is the value when flow is on progress.
        SUCCESS = 1,
        FAIL    = 2,
        /// A mode that is invoked by the server for developers that they want to test their app with all ab tests in their app. Behavior is same as SUCEESS (plus its outputs and analytics events are marked as test).
        IN_TEST = 3, 
    }
}
