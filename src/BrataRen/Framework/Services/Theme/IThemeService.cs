/*
 * Theme service: it switches and refreshes the current theme and supplies that theme's sprites and
 * colours. It also tracks which themes are available and their purchase dates. Its listeners take
 * no arguments, so they must query the current values again when called.
 */
using System;
using Assets.Scripts.Game.Component.Blocks;
using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.Framework.Services.Theme
{
    /// <summary>
    /// Members take consecutive values from 0, so AUTUMN is the default and inserting a member
    /// shifts every later value.
    /// </summary>
    public enum Theme
    {
        AUTUMN,
        BLACK,
        DAY,
        GARRAGE,
        ICE,
        NIGHT,
        PURPLE,
        SOFT,
        SUMMER,
        CHRISTMAS,
        COFFEE,
        WINTER,
        BABY,
        BEESHONEY,
        CANDY,
        DESERT,
        DRAGONS,
        FIREPLACE,
        FLOWERGARDENS,
        FOOTBALL,
        FOREST,
        HALLOWEEN,
        ICECREAM,
        KIDS,
        LOVE,
        MOVIES,
        MUSICNOTES,
        NEON,
        OFFICE,
        PINK,
        RACING,
        RETRO,
        SCHOOLBOARD,
        SPACE,
        TIMECLOCK,
        UNDERWATER,
        WESTERN,
        WOOD,
        KITCHEN,
        EMPTY
    }

    public interface IThemeService : IProvider, IService
    {
        /// <summary>
        /// The Blocks Type is written in full because System is also imported, and a bare Type
        /// would be ambiguous with System.Type.
        /// </summary>
        Sprite GetBlockSprite(Assets.Scripts.Game.Component.Blocks.Type type);
        Sprite GetStrokeSprite();
        Sprite GetBaseSprite();
        Color GetBackgroundColor();
        void AddListener(Action listener);
        void RemoveListener(Action listener);
        Color GetPopUpBackgroundColor();
        ThemeDictionary GetCurrentDictionary();
        Theme GetCurrentTheme();
        void RefreshTheme();
        void SetThemeAvailable(Theme theme, bool isAvailable);
        void SwitchTheme(Theme theme);
        bool IsThemeAvailable(Theme theme);
        DateTime GetPurchaseDate(Theme theme);
    }
}
