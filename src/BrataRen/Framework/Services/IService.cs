/*
 * Sets the service lifecycle: Awake, then Start, then Destroy, and EnumServiceStatus lists each
 * phase with its in-progress state in that order. It also holds a boolean configuration callback
 * and an obsolete provider-injection interface.
 */
namespace BrataRen.Framework.Services
{
    public delegate bool ConfigurationFunction();

    /// <summary>
    /// Each phase has an in-progress state and a completed state, for example AWAKING and then
    /// AWAKE.
    /// </summary>
    public enum EnumServiceStatus
    {
        NOT_STARTED,
        AWAKING,
        AWAKE,
        STARTING,
        STARTED,
        DESTROYING,
        DESTROYED
    }

    /// <summary>
    /// Obsolete
    /// This interface has been excluded in Project Atlantis. Use constructor with i_dependents parameter for 
    /// service dependency chain
    /// </summary>
    /// <typeparam name="TProviderType"></typeparam>
    [System.Obsolete("Deprecated for GGFramework V2 implementation. Use service constructor with dependency list.")]
    public interface IHasOPDependency<TProviderType>
    {
        /// <summary>
        /// The interface is marked obsolete without the error flag, so using it compiles with a
        /// warning; IAdvertising still inherits it.
        /// </summary>
        void RegisterProvider(TProviderType provider);
    }

    public interface IService
    {
        /// <summary>
        /// Happens before MonoBehaviour.Awake() calls necessaries until application i.e. json loaded
        /// </summary>
        void Awake();
        /// <summary>
        /// Happens before MonoBehaviour.Start()
        /// </summary>
        void Start();
        /// <summary>
        /// Release every resources used.
        /// </summary>
        void Destroy();
    }
}
