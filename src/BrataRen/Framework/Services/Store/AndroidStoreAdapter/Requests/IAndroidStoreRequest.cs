/*
 * Internal request contract with an Execute step and a Destroy step.
 */
namespace BrataRen.Framework.Services.Store.AndroidStoreAdapter.Requests
{
    internal interface IAndroidStoreRequest
    {
        void Destroy();
        void Execute();
    }
}
