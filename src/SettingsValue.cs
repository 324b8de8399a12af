/*
 * Holds one setting's database key, declared value type, current value as a plain object, and the
 * listeners to call when it changes. SettingsProvider does all loading, saving and notifying.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using UnityEngine;


class SettingsValue : ISettingsValue
    {
        public enum Type
        {
            INT,
            BOOL,
            ENUM
        }

        public string dbKey;
        public System.Object value;
        public List<Action> listeners;
        public Type type;

        public SettingsValue(string dbKey, Type settingType,System.Object value)
        {
            this.dbKey = dbKey;
            this.value = value;
            this.type = settingType;
            this.listeners = new List<Action> ();
        }

        public List<Action> GetListeners(){
            return this.listeners;
        }
        /// <summary>
        /// The value is stored as given, with no check against the declared type.
        /// </summary>
        public void SetValue(System.Object value){
            this.value = value;
        }
        public System.Object GetValue(){
            return value ;
        }
        public string GetDBKey(){
            return dbKey;
        }
        public Type GetSettingType(){
            return type;
        }

        /// <summary>
        /// Nulls the list after emptying it, so GetListeners returns null afterwards.
        /// </summary>
        public void Clear()
        {
            this.listeners.Clear ();
            this.listeners = null;
        }
    }
