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
using Assets.Scripts.Framework.Services.Settings;
using Assets.Scripts.Game.Component.Blocks;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Theme
{
    class ThemeServiceProvider : Provider, ThemeService
    {
        private const string THEME_FOLDER_PATH = "Themes/";
        private const string THEME_DB_KEY = "_theme_";
        private ThemeDictionary _currentDictionary;
        private readonly List<Action> _listeners = new List<Action>();
        private Theme _currentTheme = Theme.DAY;

        public ThemeServiceProvider()
        {

        }

        /// <summary>
        /// Static, so unlock flags are shared by every instance and last for the whole process.
        /// DAY, NIGHT and SOFT start unlocked, and the rest wait for the DB or SetThemeAvailable.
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
            {Theme.SUMMER, new ThemeInfo("Theme_Summer")}
        };


        public void Awake()
        {

        }

        public void Start()
        {
            UpdateAvailableThemes();
            _currentTheme = ServiceLocator.GetSettings().GetSettingEnum<Theme>(SettingsType.THEME);
            ServiceLocator.GetSettings().AddSettingsListener(SettingsType.THEME, OnThemeChange);
            InitTheme();
        }

        /// <summary>
        /// Needs Start to have created a theme object first; before that, _currentDictionary is
        /// null.
        /// </summary>
        public void Destroy()
        {
            _listeners.Clear();
            UnityEngine.Object.Destroy(_currentDictionary.gameObject);
        }

        public Sprite GetBlockSprite(Assets.Scripts.Game.Component.Blocks.Type type)
        {
            return _currentDictionary.GetSprite(type);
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
            ServiceLocator.GetSettings().SetSetting(SettingsType.THEME, theme);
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
            ServiceLocator.GetDB().SetBool(THEME_DB_KEY + theme, isAvailable, true);
            themeDictionary[theme].IsAvailable = isAvailable;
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
                        themeInfo.IsAvailable = ServiceLocator.GetDB().GetBool(THEME_DB_KEY + theme, false);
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
            var theme = UnityEngine.Object.Instantiate(
                Resources.Load(THEME_FOLDER_PATH + themeDictionary[_currentTheme].PrefabPath),
                Vector3.zero,
                Quaternion.identity) as GameObject;
            // Removes the (Clone) suffix that Unity adds to instantiated objects.
            theme.name = themeDictionary[_currentTheme].PrefabPath;
            _currentDictionary = theme.GetComponent<ThemeDictionary>();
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
            _currentTheme = ServiceLocator.GetSettings().GetSettingEnum<Theme>(SettingsType.THEME);
            InitTheme();
        }

    }
}
