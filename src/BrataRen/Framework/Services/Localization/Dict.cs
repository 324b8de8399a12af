/*
 * The keys of the game's localised strings (texts, links and ids that differ per language or
 * store). Each language's data file maps these names to its strings.
 */
namespace BrataRen.Framework.Services
{
    public enum Dict
    {
        ANDROID_APP_ID,
        IOS_APP_ID,
        CREDITS_TEXT,
        LOADING_STORE,
        NEW_VERSION_AVAILABLE,
        RATING_ANDROID_URL,
        RATING_IOS_URL,
        REMOVE_ADS_PANEL_TITLE,
        SETTINGS_FB_ANDROID_LINK,
        SETTINGS_FB_FALLBACK_LINK,
        SETTINGS_SUPPORT_MAIL_ADRESS,
        SETTINGS_SUPPORT_MAIL_BODY,
        SETTINGS_SUPPORT_MAIL_SUBJECT,
        SETTINGS_TWITTER_ANDROID_APP_LINK,
        SETTINGS_TWITTER_FALLBACK_LINK,
        STORE_NOT_CONNECTED_ERROR,
        STORE_PURCHASE_FAILED_ERROR
    }
}
