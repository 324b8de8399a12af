/*
 * A scope builder that can hand back the builder it was opened from.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IParental
    {
        object Parent { get; }
    }
}
