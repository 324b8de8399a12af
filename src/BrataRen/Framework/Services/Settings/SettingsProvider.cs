/*
 * Holds five player settings as SettingsValue objects keyed by SettingsType, each loaded from the
 * game database at Start with a default. Enum-valued settings are stored as ints and booleans as
 * bools. SetSetting updates the in-memory value, saves it, then calls that setting's listeners.
 * The typed getters check the stored value type and throw on a mismatch or an unknown setting.
 * After Destroy the map is empty, so setters and listener calls do nothing and getters throw.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Theme;
using BrataRen.Framework.Core;
using UnityEngine;

namespace BrataRen.Framework.Services.Settings
{
	class SettingsProvider : ISettings<SettingsType>
	{
		private Dictionary<SettingsType, ISettingsValue> settingsObjects;
		private IPersistencyService database;

		#region provider

		public SettingsProvider ()
		{
		}

		public void Awake ()
		{
		}

		public void Start ()
		{
			settingsObjects = new Dictionary<SettingsType, ISettingsValue> ();
			settingsObjects.Add (SettingsType.SFX,new SettingsValue("key_sndEnabled",SettingsValue.Type.BOOL,getDBData("key_sndEnabled",true,SettingsValue.Type.BOOL)));
			settingsObjects.Add (SettingsType.NOTIFICATION,new SettingsValue("key_notification",SettingsValue.Type.BOOL,getDBData("key_notification",true,SettingsValue.Type.BOOL)));
			// ENUM settings are loaded through GetInt, so the stored value is a boxed int rather
			// than a Language or Theme value.
			settingsObjects.Add (SettingsType.LANGUAGE,new SettingsValue("key_language",SettingsValue.Type.ENUM,getDBData("key_language",Language.EN,SettingsValue.Type.ENUM)));
			settingsObjects.Add (SettingsType.THEME,new SettingsValue("key_theme",SettingsValue.Type.ENUM,getDBData("key_theme",Theme.Theme.DAY,SettingsValue.Type.ENUM))); 
			settingsObjects.Add (SettingsType.ADS_ENABLED,new SettingsValue("ads_enabled",SettingsValue.Type.BOOL,getDBData("ads_enabled",true,SettingsValue.Type.BOOL))); 
		}

		public void Destroy ()
		{
			foreach (KeyValuePair<SettingsType, ISettingsValue> keyvalue in settingsObjects)
			{
				keyvalue.Value.Clear();
			}
			settingsObjects.Clear ();
		}
		public void RegisterProvider (IPersistencyService provider)
		{
			database = provider;
		}
		#endregion

		#region API
		public void AddSettingsListener(SettingsType type, Action listener){
			if (settingsObjects.ContainsKey(type)) {
				settingsObjects [type].GetListeners ().Add (listener);
			}
		}

		public void RemoveSettingsListener(SettingsType type, Action listener){
			if (settingsObjects.ContainsKey(type)) {
				settingsObjects [type].GetListeners ().Remove (listener);
			}
		}

		/// <summary>
		/// setDBData converts the value by the setting's declared type. An ENUM setting therefore
		/// expects an int or an int-based enum, and a BOOL setting expects a value
		/// Convert.ToBoolean accepts.
		/// </summary>
		public void SetSetting(SettingsType type, System.Object value){
			if (settingsObjects.ContainsKey(type)) {
				settingsObjects [type].SetValue (value);
				setDBData (settingsObjects[type]);
				List<Action> listeners = settingsObjects [type].GetListeners();
				notifyListeners(listeners);
			}
		}

		public T GetSettingEnum<T>(SettingsType type){
			if (settingsObjects.ContainsKey(type)) {
				if (settingsObjects [type].GetSettingType () != SettingsValue.Type.ENUM) {
					throw new Exception ("No Settings of type : " + type + "does not hold ENUM value");
				}
                // The stored int is unboxed straight to T, which the runtime allows when T is an
                // enum whose underlying type is int.
                return (T)settingsObjects[type].GetValue();
			}
			throw new Exception ("No Settings of type : " + type);

		}

		/// <summary>
		/// None of the settings created in Start uses the INT type, so this throws for each of
		/// them.
		/// </summary>
		public int GetSettingInt(SettingsType type){
			if (settingsObjects.ContainsKey(type)) {
				if (settingsObjects [type].GetSettingType () != SettingsValue.Type.INT)
				{
					throw new Exception ("No Settings of type : " + type + "does not hold INT value");
				} 
				return Convert.ToInt32(settingsObjects [type].GetValue ());
			}
			throw new Exception ("No Settings of type : " + type);

		}

		public bool GetSettingBool(SettingsType type){
			if (settingsObjects.ContainsKey(type)) {
				if (settingsObjects [type].GetSettingType () != SettingsValue.Type.BOOL)
				{
					throw new Exception ("No Settings of type : " + type + "does not hold BOOL value");
				} 
				return Convert.ToBoolean(settingsObjects [type].GetValue ());
			}
			throw new Exception ("No Settings of type : " + type);

		}
		#endregion
		#region helpers 
		private System.Object getDBData(string settingDBKey, System.Object defaultValue,SettingsValue.Type settingsValueType){
			IPersistencyService db = database ?? GameServices.GetDB ();

			if (settingsValueType==SettingsValue.Type.BOOL) {
				return db.GetBool (settingDBKey, Convert.ToBoolean(defaultValue));
			} else if (settingsValueType==SettingsValue.Type.INT) {
				return db.GetInt (settingDBKey, Convert.ToInt32(defaultValue));
			} else if (settingsValueType==SettingsValue.Type.ENUM) {
				// The enum default is unboxed to int, so it must be an enum backed by int.
				return db.GetInt (settingDBKey, (int)defaultValue);
			}
			return null;
		}
		private void setDBData(ISettingsValue settingValue){
			IPersistencyService db = database ?? GameServices.GetDB ();

			if (settingValue.GetSettingType()==SettingsValue.Type.BOOL) {
				 db.SetBool (settingValue.GetDBKey(), Convert.ToBoolean(settingValue.GetValue()), false);
			} else if (settingValue.GetSettingType()==SettingsValue.Type.INT) {
				db.SetInt  (settingValue.GetDBKey(), Convert.ToInt32(settingValue.GetValue()), false);
			} else if (settingValue.GetSettingType()==SettingsValue.Type.ENUM) {
				db.SetInt (settingValue.GetDBKey(), (int)settingValue.GetValue(), false);
			} 
		}
		/// <summary>
		/// Listeners are copied to an array first so a callback can add or remove listeners without
		/// disturbing this loop; null entries are skipped.
		/// </summary>
		private void notifyListeners(List<Action> listeners)
		{
			Action[] listenersCopy = new Action[listeners.Count];
			listeners.CopyTo(listenersCopy);
			for (int i = 0; i < listenersCopy.Length; i++)
			{
				if(listenersCopy[i]!=null){
					listenersCopy [i] ();
				}
			}
		}

        #endregion
	}
}
