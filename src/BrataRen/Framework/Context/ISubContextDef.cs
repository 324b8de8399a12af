namespace BrataRen.Framework.Context
{
    /// <summary>
    /// Indicates that this type is a full valid sub context definition
    /// </summary>
    public interface ISubContextDef
    {
        /// <summary>
        /// Inits sub context definition
        /// </summary>
        void Init();

        /// <summary>
        /// Validate subcontext def. Mandatory fields must be at the place where they should be. 
        /// 
        /// If subcontext is not valid, Validate must reset subcontext to default and set i_notValidatedReason to be reason of not valid subcontext def.
        /// </summary>
        bool Validate(out string i_notValidatedReason);
    }
}
