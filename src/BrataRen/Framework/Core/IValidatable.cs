/*
 * Single-method contract that reports whether a value is present, well-formed or in range.
 */
namespace BrataRen.Framework.Core
{
    /// <summary>
    /// Determines whether some value exist in proper format, has some stable value, is valid, is in range....
    /// </summary>
    public interface IValidatable
    {
        bool Validate();
    }
}
