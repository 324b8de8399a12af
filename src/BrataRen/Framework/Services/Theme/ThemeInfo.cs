/*
 * Pairs a theme prefab path with an availability flag, and the flag is false when omitted.
 */
using BrataRen.Framework.Services.Theme;

namespace BrataRen.Framework.Services.Theme
{
    class ThemeInfo
    {
        public string PrefabPath;
        public bool IsAvailable;

        public ThemeInfo(string prefab, bool isAvailable = false)
        {
            PrefabPath = prefab;
            IsAvailable = isAvailable;
        }
    }
}
