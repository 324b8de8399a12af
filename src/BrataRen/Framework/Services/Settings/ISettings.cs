/*
 * Settings contract keyed by TSettingsType: SetSetting stores an untyped value, the typed getters
 * read it back, and listeners are added and removed per key. It also declares a dependency on
 * IPersistencyService through IHasOPDependency.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.Settings
{
    public interface ISettings<TSettingsType> : IProvider, IHasOPDependency<IPersistencyService>, IService
    {
        void AddSettingsListener(TSettingsType type, Action listener);
        void RemoveSettingsListener(TSettingsType type, Action listener);
        void SetSetting(TSettingsType type, object value);
        T GetSettingEnum<T>(TSettingsType type);
        int GetSettingInt(TSettingsType type);
        bool GetSettingBool(TSettingsType type);
    }
}
