/*
 * The game's strings in the language of the LANGUAGE setting; args fill the string's {0}, {1}...
 */
namespace BrataRen.Framework.Services.Localization
{
    public interface ILocalization : IProvider
    {
        string GetString(Dict key, object[] args = null);
    }
}
