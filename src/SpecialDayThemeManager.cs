/*
 * Lays a special-day theme over the user's theme and restores it later. Start registers
 * OnThemeChanged and, if the net config holds a value, marks that theme active without switching
 * to it. ActivateTheme stores the current theme, switches and records the special theme in the DB.
 * DeactivateTheme switches back and clears that record.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Theme;

public class SpecialDayThemeManager : UnityEngine.MonoBehaviour
{
	private bool isSpecialDayThemeActivated = false;

	private const string DB_KEY__ACTIVE_SPECIAL_DAY_THEME = "activeSpecialTheme";

	private const string DB_KEY__THEME_BEFORE_SPECIAL = "themeBeforeSpecialTheme";

	public const string SPECIAL_DAY_THEME = "specialDayTheme";

	private static SpecialDayThemeManager instance;

	private Theme specialDayTheme = Theme.EMPTY;

	public static SpecialDayThemeManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SpecialDayThemeManager();
			}
			return instance;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		GameServices.GetThemeService().AddListener(OnThemeChanged);
		// -1 marks an absent entry; any other value is cast directly to Theme.
		int themeValue = GameServices.GetNetConfig().GetInt(SPECIAL_DAY_THEME, -1);
		if (themeValue != -1)
		{
			isSpecialDayThemeActivated = true;
			specialDayTheme = (Theme)themeValue;
		}
	}

	private void OnThemeChanged()
	{
		// Skips the special theme itself, so the stored theme to restore only follows the other
		// themes chosen while the special one is active.
		if (IsSpecialThemeActive() && GameServices.GetThemeService().GetCurrentTheme() != specialDayTheme)
		{
			GameServices.GetDB().SetInt(DB_KEY__THEME_BEFORE_SPECIAL, (int)GameServices.GetThemeService().GetCurrentTheme(), save: true);
		}
	}

	public bool IsSpecialThemeActive()
	{
		return isSpecialDayThemeActivated;
	}

	public Theme GetActiveTheme()
	{
		return specialDayTheme;
	}

	public void ActivateTheme(Theme theme)
	{
		if (!System.Enum.IsDefined(typeof(Theme), theme))
		{
			UnityEngine.Debug.Log("[SpecialDayThemeManager] Theme " + theme + " is not exist in current theme enum");
			return;
		}
		int activeTheme = GameServices.GetDB().GetInt(DB_KEY__ACTIVE_SPECIAL_DAY_THEME, -1);
		// Re-activating the theme already recorded in the DB, even one recorded in an earlier
		// session, does nothing. The field and flag are set before SwitchTheme, so an
		// OnThemeChanged call during the switch sees the special theme as current.
		if (activeTheme != (int)theme)
		{
			GameServices.GetDB().SetInt(DB_KEY__THEME_BEFORE_SPECIAL, (int)GameServices.GetThemeService().GetCurrentTheme(), save: true);
			isSpecialDayThemeActivated = true;
			specialDayTheme = theme;
			GameServices.GetThemeService().SwitchTheme(specialDayTheme);
			GameServices.GetDB().SetInt(DB_KEY__ACTIVE_SPECIAL_DAY_THEME, (int)theme, save: true);
		}
	}

	public void DeactivateTheme()
	{
		// A theme picked after activation is kept; otherwise the stored theme comes back, or DAY
		// when none was stored.
		if (GameServices.GetThemeService().GetCurrentTheme() == specialDayTheme)
		{
			int themeBefore = GameServices.GetDB().GetInt(DB_KEY__THEME_BEFORE_SPECIAL, (int)Theme.DAY);
			GameServices.GetThemeService().SwitchTheme((Theme)themeBefore);
		}
		isSpecialDayThemeActivated = false;
		specialDayTheme = Theme.EMPTY;
		// Cleared, so the same special day can be activated again later.
		GameServices.GetDB().SetInt(DB_KEY__ACTIVE_SPECIAL_DAY_THEME, -1, save: true);
	}
}
