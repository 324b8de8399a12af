/*
 * The player settings that SettingsProvider keeps. It lies in the global namespace, as the panels,
 * the board and the data migration use it without importing the settings namespace.
 */
public enum SettingsType
{
    SFX,
    NOTIFICATION,
    LANGUAGE,
    THEME,
    ADS_ENABLED
}
