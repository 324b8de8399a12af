/*
 * Purchasable items: an ad-removal item and six themes that also appear in Theme. NONE is the
 * type of a product the game does not know.
 */
namespace BrataRen.Framework.Services.Store
{
    public enum StoreItemType
    {
        REMOVE_ADS,
        THEME_AUTUMN,
        THEME_BLACK,
        THEME_GARRAGE,
        THEME_ICE,
        THEME_PURPLE,
        THEME_SUMMER,
        NONE
    }
}
