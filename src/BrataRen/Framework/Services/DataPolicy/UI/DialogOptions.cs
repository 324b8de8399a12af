/*
 * Keys of the options a dialog is shown with.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    public enum DialogOptions
    {
        CONNECTION_ERROR,
        SKIP_CONSENT,
        CONSENT_STATUS,
        EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO,
        SHOW_WITH_ALLOW_DENY,
        CONFIRMATION_EMAIL,
        SHOW_ENTER_EMAIL_ERROR
    }
}
