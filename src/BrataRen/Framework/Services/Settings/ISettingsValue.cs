/*
 * One setting as SettingsProvider handles it: its database key, declared type, current value and
 * listeners. Internal and global, as its implementation SettingsValue is.
 */
using System;
using System.Collections.Generic;

interface ISettingsValue
{
    List<Action> GetListeners();
    void SetValue(Object value);
    Object GetValue();
    string GetDBKey();
    SettingsValue.Type GetSettingType();
    void Clear();
}
