/*
 * Supported languages; NONE is first, so it is the zero default.
 */
namespace BrataRen.Framework.Core
{
    public enum Language
    {
        NONE,
        DE,
        EN,
        ES,
        FR,
        IT,
        PT_BR,
        RU,
        TR
    }
}
