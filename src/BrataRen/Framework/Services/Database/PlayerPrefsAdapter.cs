/*
 * The primary data store adapter: keeps each value in the engine's PlayerPrefs under the prefixed
 * key. PlayerPrefs cannot list its keys nor holds longs and bools, so the adapter keeps one key
 * list per type (under database_<type>_Keys, the names SqlitePrefsAdapter shares), stores a long
 * as its decimal text and a bool as 0/1, and gives every value back in the type it was set in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
	public class PlayerPrefsAdapter : IDataStoreAdapter
	{
		/// <summary>
		/// Names of the PlayerPrefs entries that hold each type's key list as a JSON array; the
		/// prefix is prepended on every read and write, so adapters with different prefixes keep
		/// separate lists.
		/// </summary>
		const string KEY_FLOAT_KEYS = "database_float_Keys";
		const string KEY_INT_KEYS = "database_int_Keys";
		const string KEY_STRING_KEYS = "database_string_Keys";
		const string KEY_BOOL_KEYS = "database_bool_Keys";
		const string KEY_LONG_KEYS = "database_long_Keys";

		/// <summary>
		/// Covers exactly the five types the typed setters use; the constructor walks it to load
		/// one list per type.
		/// </summary>
		readonly Dictionary<Type, string> KEYSTORAGE_KEYS = new Dictionary<Type, string> {
			{typeof(float), KEY_FLOAT_KEYS},
			{typeof(int), KEY_INT_KEYS},
			{typeof(string), KEY_STRING_KEYS},
			{typeof(bool), KEY_BOOL_KEYS},
			{typeof(long), KEY_LONG_KEYS},
		};

		string _prefix;
		/// <summary>
		/// The in-memory key names without the prefix; GetTypeForKey and therefore every getter,
		/// HasKey and GetKeys read these lists, so a PlayerPrefs entry written under this prefix by
		/// other code stays invisible here.
		/// </summary>
		readonly Dictionary<Type, List<string>> _keys = new Dictionary<Type, List<string>> ();
		private EventBroadcaster<object> _broadcaster = new EventBroadcaster<object>();

		public PlayerPrefsAdapter (string prefix = "") {
			_prefix = prefix;
			foreach (KeyValuePair<Type, string> storage in KEYSTORAGE_KEYS) {
				// An absent entry returns the null default and gives an empty list; with prefix
				// "p_" the int list is read from "p_database_int_Keys".
				string stored = PlayerPrefs.GetString (_prefix + storage.Value, null);
				_keys[storage.Key] = stored == null ? new List<string> () : JsonConvert.DeserializeObject<List<string>> (stored);
			}
		}

		string GetKey (object key) {
			return _prefix + key.ToString ();
		}

		/// <summary>
		/// Linear search through the five lists; null means never set or removed, which makes every
		/// getter return its default. Keys are compared by ToString, so the int 5 and the string
		/// "5" are one key.
		/// </summary>
		Type GetTypeForKey (object key) {
			string name = key.ToString ();
			foreach (KeyValuePair<Type, List<string>> typedKeys in _keys) {
				if (typedKeys.Value.Contains (name)) {
					return typedKeys.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// Files the key under its new type (a key holds one value of one type).
		/// </summary>
		void SetKeyType (object key, Type type) {
			// Example: SetInt then SetString on "score" moves the name from the int list to the
			// string list and saves both, so the key appears once in GetKeys and GetInt now
			// returns its default.
			Type current = GetTypeForKey (key);
			if (current == type) {
				return;
			}
			if (current != null) {
				_keys[current].Remove (key.ToString ());
				SaveKeyList (current);
			}
			_keys[type].Add (key.ToString ());
			SaveKeyList (type);
		}

		void SaveKeyList (Type type) {
			// Only updates PlayerPrefs' in-memory state; it reaches storage on the next
			// PlayerPrefs.Save, from a flushing setter or PersistData.
			PlayerPrefs.SetString (_prefix + KEYSTORAGE_KEYS[type], JsonConvert.SerializeObject (_keys[type]));
		}

		void Flush (bool flush) {
			if (flush) {
				PlayerPrefs.Save ();
			}
		}

		#region IWDataStore
		public void SetFloat (object key, float valueToSet, bool flush = false) {
			SetKeyType (key, typeof(float));
			PlayerPrefs.SetFloat (GetKey (key), valueToSet);
			Flush (flush);
		}

		public void SetLong (object key, long valueToSet, bool flush = false) {
			SetKeyType (key, typeof(long));
			// Invariant-culture text because PlayerPrefs has no long; GetLong parses with the same
			// culture, so 9000000000 round-trips exactly.
			PlayerPrefs.SetString (GetKey (key), valueToSet.ToString (CultureInfo.InvariantCulture));
			Flush (flush);
		}

		public void SetInt (object key, int valueToSet, bool flush = false) {
			SetKeyType (key, typeof(int));
			PlayerPrefs.SetInt (GetKey (key), valueToSet);
			Flush (flush);
		}

		public void SetString (object key, string valueToSet, bool flush = false) {
			SetKeyType (key, typeof(string));
			PlayerPrefs.SetString (GetKey (key), valueToSet);
			Flush (flush);
		}

		public void SetBool (object key, bool valueToSet, bool flush = false) {
			SetKeyType (key, typeof(bool));
			PlayerPrefs.SetInt (GetKey (key), valueToSet ? 1 : 0);
			Flush (flush);
		}

		/// <summary>
		/// Dispatches on the runtime type; anything that is not int, float, bool or long goes
		/// through SetString, including null.
		/// </summary>
		public object this [object key] {
			set {
				if (value is int) {
					SetInt (key, (int)value);
				} else if (value is float) {
					SetFloat (key, (float)value);
				} else if (value is bool) {
					SetBool (key, (bool)value);
				} else if (value is long) {
					SetLong (key, (long)value);
				} else {
					SetString (key, (string)value);
				}
			}
		}
		#endregion

		#region IRDataStore
		public float GetFloat (object key, float def) {
			// The stored value is returned only when the key was last set as a float; a key of
			// another type yields def although a PlayerPrefs entry exists.
			return GetTypeForKey (key) == typeof(float) ? PlayerPrefs.GetFloat (GetKey (key), def) : def;
		}

		public long GetLong (object key, long def) {
			long value;
			// def comes back when the key is not a long or its text fails to parse, such as a
			// missing entry read as null.
			return GetTypeForKey (key) == typeof(long) && long.TryParse (PlayerPrefs.GetString (GetKey (key), null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		public int GetInt (object key, int def) {
			return GetTypeForKey (key) == typeof(int) ? PlayerPrefs.GetInt (GetKey (key), def) : def;
		}

		public string GetString (object key, string def) {
			return GetTypeForKey (key) == typeof(string) ? PlayerPrefs.GetString (GetKey (key), def) : def;
		}

		public bool GetBool (object key, bool def) {
			// Any non-zero value is true; def is turned into 0/1 so an absent entry still honours
			// it.
			return GetTypeForKey (key) == typeof(bool) ? PlayerPrefs.GetInt (GetKey (key), def ? 1 : 0) != 0 : def;
		}

		public bool HasKey (object key) {
			// Needs both the list entry and the PlayerPrefs entry; a name still listed whose value
			// was deleted elsewhere counts as absent.
			return GetTypeForKey (key) != null && PlayerPrefs.HasKey (GetKey (key));
		}

		/// <summary>
		/// Names come back as unprefixed strings, grouped by type in the dictionary's enumeration
		/// order.
		/// </summary>
		public object[] GetKeys () {
			List<object> keys = new List<object> ();
			foreach (List<string> typedKeys in _keys.Values) {
				keys.AddRange (typedKeys);
			}
			return keys.ToArray ();
		}

		public object this [object key, object defaultValue] {
			get {
				// Checked first, so the zero defaults passed below never stand in for a missing
				// key; a string key falls through to the last line.
				if (!HasKey (key)) {
					return defaultValue;
				}
				Type type = GetTypeForKey (key);
				if (type == typeof(int)) {
					return GetInt (key, 0);
				} else if (type == typeof(float)) {
					return GetFloat (key, 0f);
				} else if (type == typeof(bool)) {
					return GetBool (key, false);
				} else if (type == typeof(long)) {
					return GetLong (key, 0L);
				}
				return GetString (key, null);
			}
		}
		#endregion

		/// <summary>
		/// A key that was never listed still has its PlayerPrefs entry deleted.
		/// </summary>
		public void Remove (object key) {
			Type type = GetTypeForKey (key);
			if (type != null) {
				_keys[type].Remove (key.ToString ());
				SaveKeyList (type);
			}
			PlayerPrefs.DeleteKey (GetKey (key));
		}

		public void PersistData () {
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// Deletes the adapter's own keys; other PlayerPrefs entries stay.
		/// </summary>
		public void DeleteAll () {
			// Clears the in-memory lists as well, so the adapter reads as empty without reloading;
			// the deletions reach storage on the next PlayerPrefs.Save.
			foreach (KeyValuePair<Type, List<string>> typedKeys in _keys) {
				foreach (string name in typedKeys.Value) {
					PlayerPrefs.DeleteKey (_prefix + name);
				}
				typedKeys.Value.Clear ();
				PlayerPrefs.DeleteKey (_prefix + KEYSTORAGE_KEYS[typedKeys.Key]);
			}
		}

		/// <summary>
		/// Exposes the broadcaster that IListenable&lt;object&gt; requires.
		/// </summary>
		public EventBroadcaster<object> Broadcaster { get { return _broadcaster; } }
	}
}
