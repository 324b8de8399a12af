/*
 * Pairs a theme's prefab name with a mutable flag saying whether the player may use it.
 */
namespace Assets.Scripts.Framework.Services.Theme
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
