/*
 * Tracks which colour themes are unlocked and keeps one instantiated theme prefab whose
 * ThemeDictionary supplies block sprites and colours. Start loads saved unlocks from the DB, reads
 * the THEME setting, subscribes OnThemeChange to it and builds the current theme. From then on, a
 * THEME change destroys the old prefab, instantiates the new one and calls every listener so they
 * can re-read sprites. SwitchTheme only writes the setting, so the rebuild comes through that
 * subscription. The accessors read _currentDictionary, so Start must have run first.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using UnityEngine;

namespace BrataRen.Framework.Services.Theme
{
    class ThemeServiceProvider : IThemeService
    {
        private const string THEME_FOLDER_PATH = "Themes/";
        private const string THEME_DB_KEY = "_theme_";
        private const string THEME_PURCHASE_DATE_DB_KEY = "_theme_purchase_date_";
        private ThemeDictionary _currentDictionary;
        private readonly List<Action> _listeners = new List<Action>();
        private Theme _currentTheme = Theme.DAY;

        public ThemeServiceProvider()
        {

        }

        /// <summary>
        /// Static, so unlock flags are shared by every instance and last for the whole process.
        /// DAY, NIGHT and SOFT start unlocked, and the rest wait for the DB or SetThemeAvailable.
        /// Every theme of the enum has its prefab Themes/Theme_<Name>; EMPTY names no theme.
        /// </summary>
        private static readonly Dictionary<Theme, ThemeInfo> themeDictionary = new Dictionary<Theme, ThemeInfo>
        {
            {Theme.DAY, new ThemeInfo("Theme_Day", true)},
            {Theme.NIGHT, new ThemeInfo("Theme_Night", true)},
            {Theme.AUTUMN, new ThemeInfo("Theme_Autumn")},
            {Theme.BLACK, new ThemeInfo("Theme_Black")},
            {Theme.GARRAGE, new ThemeInfo("Theme_Garrage")},
            {Theme.ICE, new ThemeInfo("Theme_Ice")},
            {Theme.PURPLE, new ThemeInfo("Theme_Purple")},
            {Theme.SOFT, new ThemeInfo("Theme_Soft", true)},
            {Theme.SUMMER, new ThemeInfo("Theme_Summer")},
            {Theme.CHRISTMAS, new ThemeInfo("Theme_Christmas")},
            {Theme.COFFEE, new ThemeInfo("Theme_Coffee")},
            {Theme.WINTER, new ThemeInfo("Theme_Winter")},
            {Theme.BABY, new ThemeInfo("Theme_Baby")},
            {Theme.BEESHONEY, new ThemeInfo("Theme_Beeshoney")},
            {Theme.CANDY, new ThemeInfo("Theme_Candy")},
            {Theme.DESERT, new ThemeInfo("Theme_Desert")},
            {Theme.DRAGONS, new ThemeInfo("Theme_Dragons")},
            {Theme.FIREPLACE, new ThemeInfo("Theme_Fireplace")},
            {Theme.FLOWERGARDENS, new ThemeInfo("Theme_Flowergardens")},
            {Theme.FOOTBALL, new ThemeInfo("Theme_Football")},
            {Theme.FOREST, new ThemeInfo("Theme_Forest")},
            {Theme.HALLOWEEN, new ThemeInfo("Theme_Halloween")},
            {Theme.ICECREAM, new ThemeInfo("Theme_Icecream")},
            {Theme.KIDS, new ThemeInfo("Theme_Kids")},
            {Theme.LOVE, new ThemeInfo("Theme_Love")},
            {Theme.MOVIES, new ThemeInfo("Theme_Movies")},
            {Theme.MUSICNOTES, new ThemeInfo("Theme_Musicnotes")},
            {Theme.NEON, new ThemeInfo("Theme_Neon")},
            {Theme.OFFICE, new ThemeInfo("Theme_Office")},
            {Theme.PINK, new ThemeInfo("Theme_Pink")},
            {Theme.RACING, new ThemeInfo("Theme_Racing")},
            {Theme.RETRO, new ThemeInfo("Theme_Retro")},
            {Theme.SCHOOLBOARD, new ThemeInfo("Theme_Schoolboard")},
            {Theme.SPACE, new ThemeInfo("Theme_Space")},
            {Theme.TIMECLOCK, new ThemeInfo("Theme_Timeclock")},
            {Theme.UNDERWATER, new ThemeInfo("Theme_Underwater")},
            {Theme.WESTERN, new ThemeInfo("Theme_Western")},
            {Theme.WOOD, new ThemeInfo("Theme_Wood")},
            {Theme.KITCHEN, new ThemeInfo("Theme_Kitchen")}
        };


        public void Awake()
        {

        }

        public void Start()
        {
            UpdateAvailableThemes();
            _currentTheme = GameServices.GetSettings().GetSettingEnum<Theme>(SettingsType.THEME);
            GameServices.GetSettings().AddSettingsListener(SettingsType.THEME, OnThemeChange);
            InitTheme();
        }

        /// <summary>
        /// Needs Start to have created a theme object first; before that, _currentDictionary is
        /// null.
        /// </summary>
        public void Destroy()
        {
            _listeners.Clear();
            GameServices.GetSettings().RemoveSettingsListener(SettingsType.THEME, OnThemeChange);
            UnityEngine.Object.Destroy(_currentDictionary.gameObject);
        }

        public Sprite GetBlockSprite(Assets.Scripts.Game.Component.Blocks.Type type)
        {
            return _currentDictionary.GetSprite(type);
        }

        public Sprite GetStrokeSprite()
        {
            return _currentDictionary.BLOCK_STROKE;
        }

        public Sprite GetBaseSprite()
        {
            return _currentDictionary.GRID_BASE;
        }

        public Color GetBackgroundColor()
        {
            return _currentDictionary.mainBgColor;
        }

        public Color GetPopUpBackgroundColor()
        {
            return _currentDictionary.popupPanelBgColor;
        }

        public ThemeDictionary GetCurrentDictionary()
        {
            return _currentDictionary;
        }

        /// <summary>
        /// Re-sends the update to listeners without reloading the prefab. It does nothing before
        /// the first theme is built.
        /// </summary>
        public void RefreshTheme()
        {
            if (_currentDictionary != null)
            {
                ThemeUpdated();
            }
        }

        public Theme GetCurrentTheme()
        {
            return _currentTheme;
        }


        /// <summary>
        /// Duplicate registrations are ignored, so each listener runs once per update.
        /// </summary>
        public void AddListener(Action listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void RemoveListener(Action listener)
        {
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }


        public void SwitchTheme(Theme theme)
        {
            GameServices.GetSettings().SetSetting(SettingsType.THEME, theme);
        }

        /// <summary>
        /// Themes missing from the table report false instead of throwing.
        /// </summary>
        public bool IsThemeAvailable(Theme theme)
        {
            return themeDictionary.ContainsKey(theme) && themeDictionary[theme].IsAvailable;
        }

        public void SetThemeAvailable(Theme theme, bool isAvailable)
        {
            if (!themeDictionary.ContainsKey(theme))
            {
                Debug.LogError("Theme " + theme + " can not be found!");
                return;
            }
            // The DB key is the prefix plus the enum name, for example _theme_AUTUMN. This is the
            // same key UpdateAvailableThemes reads on the next start.
            if (isAvailable && !themeDictionary[theme].IsAvailable)
            {
                GameServices.GetDB().SetLong(THEME_PURCHASE_DATE_DB_KEY + theme, DateTime.UtcNow.Ticks, false);
            }
            GameServices.GetDB().SetBool(THEME_DB_KEY + theme, isAvailable, true);
            themeDictionary[theme].IsAvailable = isAvailable;
        }

        /// <summary>
        /// The time (UTC) SetThemeAvailable unlocked the theme; DateTime.MinValue for a theme
        /// that was free from the start or never unlocked.
        /// </summary>
        public DateTime GetPurchaseDate(Theme theme)
        {
            return new DateTime(GameServices.GetDB().GetLong(THEME_PURCHASE_DATE_DB_KEY + theme, DateTime.MinValue.Ticks), DateTimeKind.Utc);
        }


        private void UpdateAvailableThemes()
        {
            foreach (Theme theme in Enum.GetValues(typeof (Theme)))
            {
                if (themeDictionary.ContainsKey(theme))
                {
                    var themeInfo = themeDictionary[theme];
                    // Only locked themes consult the DB, so a stored false can never turn off a
                    // built-in unlocked default.
                    if (!themeInfo.IsAvailable)
                    {
                        themeInfo.IsAvailable = GameServices.GetDB().GetBool(THEME_DB_KEY + theme, false);
                    }
                }
            }  
        }

        private void InitTheme()
        {
            if (_currentDictionary != null)
            {
                UnityEngine.Object.Destroy(_currentDictionary.gameObject);
            }
            // Loads Themes/ plus the prefab name from Resources, for example Themes/Theme_Autumn
            // for AUTUMN, and places it at the origin. A _currentTheme missing from the table
            // throws KeyNotFoundException here.
            var themeObject = UnityEngine.Object.Instantiate(
                Resources.Load(THEME_FOLDER_PATH + themeDictionary[_currentTheme].PrefabPath),
                Vector3.zero,
                Quaternion.identity) as GameObject;
            // Removes the (Clone) suffix that Unity adds to instantiated objects.
            themeObject.name = themeDictionary[_currentTheme].PrefabPath;
            _currentDictionary = themeObject.GetComponent<ThemeDictionary>();
            // Listeners run only after _currentDictionary points at the new theme, so they read
            // its sprites and colours.
            ThemeUpdated();
        }

        private void ThemeUpdated()
        {
            for (var i = 0; i < _listeners.Count; i++)
            {
                _listeners[i]();
            }
        }

        private void OnThemeChange()
        {
            _currentTheme = GameServices.GetSettings().GetSettingEnum<Theme>(SettingsType.THEME);
            InitTheme();
        }

    }
}
