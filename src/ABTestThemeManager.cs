/*
 * Lets the player switch between the day and night themes, and keeps three theme icons (two on
 * GameOverPanel, one on MainMenuPanel) showing the theme a click would switch to. ThemeABTestSetup
 * sets those icons only when the "Themes" config value is 0. OnABTestThemeClick flips the theme
 * whatever that value is, then refreshes the same three icons. Awake publishes the component
 * through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Theme;

public class ABTestThemeManager : MonoBehaviour
{
    public static ABTestThemeManager Instance;

    void Awake()
	{
		Instance = this;
	}

    public int ThemesEnabled()
    {
        return GameServices.GetGameConfig().GetInt("Themes");
    }

	public void ThemeABTestSetup()
	{
        if (ThemesEnabled() == 0)
        {
            UpdateABTestThemeIcon(GameOverPanel.Instance.ThemeIcon);
            UpdateABTestThemeIcon(MainMenuPanel.Instance.ThemeIcon);
            UpdateABTestThemeIcon(GameOverPanel.Instance.GameOverThemeIcon);
        }
    }

    private void UpdateABTestThemeIcon(Image icon)
    {
        // Each icon shows the opposite theme: a NIGHT theme gets DayIcon, and any other theme gets
        // NightIcon.
        if (GameServices.GetThemeService().GetCurrentTheme() == Theme.NIGHT)
        {
            icon.sprite = MainMenuPanel.Instance.DayIcon;
            icon.SetNativeSize();
        }
        else
        {
            icon.sprite = MainMenuPanel.Instance.NightIcon;
            icon.SetNativeSize();
        }
    }

    public void OnABTestThemeClick()
    {
        if (GameServices.GetThemeService().GetCurrentTheme() == Theme.NIGHT)
        {
            GameServices.GetThemeService().SwitchTheme(Theme.DAY);
        }
        else
        {
            GameServices.GetThemeService().SwitchTheme(Theme.NIGHT);
        }
        // The refresh runs after SwitchTheme, so GetCurrentTheme already returns the new theme.
        UpdateABTestThemeIcon(GameOverPanel.Instance.ThemeIcon);
        UpdateABTestThemeIcon(MainMenuPanel.Instance.ThemeIcon);
        UpdateABTestThemeIcon(GameOverPanel.Instance.GameOverThemeIcon);
    }
}
