/*
 * Keeps a string-valued configuration table in memory, fills it from a JSON object downloaded from
 * a URL, and mirrors it into a registered persistence service between runs. A download runs as a
 * coroutine attached through SceneAttachment. On success the JSON is merged into the table and
 * NETWORK_FETCH_COMPLETED is broadcast; otherwise NETWORK_FETCH_FAILED is broadcast.
 * RegisterProvider loads the cached copy, Destroy writes it back, and the typed getters parse
 * values on demand, falling back to a caller default. Start must run before anything touches the
 * table, because the table is created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using UnityEngine;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.NetConfig
{

    public class NetConfigProvider : INetConfig
	{
        #region Data Members

        private readonly string DEBUG_LOG_PREFIX = "[NetConfig] ";

        /// <summary>
        /// Default download URL. A non-empty constructor argument replaces it, and RefreshDatabase
        /// uses it when given no URL.
        /// </summary>
        private string UPSTREAM_ENDPOINT = "https://config.example/test-cfg.json";

        /// <summary>
        /// Every stored entry is written under this prefix plus its key, and the key list under
        /// this prefix plus KEYSTORAGE_ID; for example, key "speed" lands at "NetCfg_speed".
        /// </summary>
        private readonly string STORAGE_PREFIX = "NetCfg_";
        private readonly string KEYSTORAGE_ID = "KeyData";
        private readonly string KEY_DELIM = "||";

        private readonly bool _connectOnStart;

        /// <summary>
        /// Config table shared by the download merge, the local read and write, and the getters.
        /// Values stay as strings and are parsed by each getter.
        /// </summary>
        private Dictionary<object, string> _data;
        private IPersistencyService _database;
        private DateTime? _lastSync;

        private EventBroadcaster<NetConfigEvent> _broadcaster = new EventBroadcaster<NetConfigEvent>();

        #endregion Data Members

        #region Properties
        public DateTime? LastSync
        {
            get
            {
                return _lastSync;
            }
        }

        #endregion Properties

        public NetConfigProvider(bool connectOnStart = false, string upstreamURL = "") {
            if (!string.IsNullOrEmpty(upstreamURL))
            {
                UPSTREAM_ENDPOINT = upstreamURL;
            }
            _connectOnStart = connectOnStart;
        }

        /// <summary>
        /// Starts an asynchronous fetch and returns at once; results arrive through the broadcaster
        /// events rather than a return value.
        /// </summary>
        public void RefreshDatabase(string url = "") {
            if (string.IsNullOrEmpty(url)) {
                url = UPSTREAM_ENDPOINT;
            }
            SceneAttachment.AttachCoroutine(GetDataFromServer(url, ProcessJsonData));
        }

        #region Data Handling

        /// <summary>
        /// Success is judged only by a non-empty response body. An empty body, as from a failed
        /// connection, takes the failure branch.
        /// </summary>
        private IEnumerator GetDataFromServer(string url, Action<string> dataProcessFunction)
        {
            var request = new WWW(url);
            yield return request;
            while (!request.isDone) yield return null;

            if (!string.IsNullOrEmpty(request.text)) {
                // The sync time and the completed event are recorded whenever text arrived, even
                // if ProcessJsonData then fails to parse it and only logs the error.
                _lastSync = DateTime.Now;
                dataProcessFunction(request.text);
                this.FireListeners(NetConfigEvent.NETWORK_FETCH_COMPLETED, null);
            } else {
                Debug.LogError(DEBUG_LOG_PREFIX + "Request returned no data! Perhaps you don't have a net connection, or the server is down?");
                this.FireListeners(NetConfigEvent.NETWORK_FETCH_FAILED, null);
            }
        }

        /// <summary>
        /// Expects a flat JSON object whose values deserialize as strings. On a parse error nothing
        /// is merged and the table keeps its previous contents.
        /// </summary>
        private void ProcessJsonData(string json) {
            try
            {
                var newValues = JsonConvert.DeserializeObject<Dictionary<object, string>>(json);
                SyncDatabase(newValues);
            } catch (Exception e) {
                Debug.LogError(DEBUG_LOG_PREFIX + "Something went wrong processing the Json input!" + e);
            }
        }

        /// <summary>
        /// Adds or replaces entries from newData and keeps existing keys it lacks. With the default
        /// true flag every incoming key wins: {a:1,b:2} merged with {b:3,c:4} becomes
        /// {a:1,b:3,c:4}, while false would leave b at 2.
        /// </summary>
        private void SyncDatabase(Dictionary<object, string> newData, bool overWriteExistingEntries = true) {
            foreach (var key in newData.Keys)
            {
                if (!_data.ContainsKey(key) || (_data.ContainsKey(key) && overWriteExistingEntries))
                {
                    _data[key] = newData[key];
                }
            }
        }

        /// <summary>
        /// Reads the key list, splits it on the delimiter, and copies each key's stored value into
        /// the table, replacing any value already there.
        /// </summary>
        private void ReadFromLocalDatabase() {
            if (_database == null) {
                Debug.LogWarning("[NetConfigProvider] Warning: Can't read from local database because a DB provider hasn't been registered with us, yet!");
                return;
            }
            Debug.Log("[NetConfigProvider] Reading from local database...");
            if (!_database.HasKey(STORAGE_PREFIX + KEYSTORAGE_ID)) {
                return;     // No data stored
            }
            var keysCSV = _database.GetString(STORAGE_PREFIX + KEYSTORAGE_ID, string.Empty);
            var keys = keysCSV.Split(new string[] { KEY_DELIM}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var key in keys) {
                if (_database.HasKey(STORAGE_PREFIX + key)) {
                    _data[key] = _database.GetString(STORAGE_PREFIX + key, "ERROR");
                }
            }

        }

        /// <summary>
        /// Saves each entry under the prefix plus its key, then the joined key list. PersistData is
        /// called once at the end, only when writeToDisk is true.
        /// </summary>
        private void WriteToLocalDatabase(bool writeToDisk = true) {
            if (_database == null) {
                Debug.LogWarning("[NetConfigProvider] Warning: Can't write to local database because a DB provider hasn't been registered with us, yet!");
                return;
            }
            var keysCSV = string.Empty;
            foreach (var key in _data.Keys) {
                keysCSV += key + KEY_DELIM;
                _database.SetString(STORAGE_PREFIX + key, _data[key], false);
            }
            // The loop leaves a trailing delimiter, so keys a and b give "a||b||", trimmed here to
            // "a||b". An empty table stores an empty list.
            if (keysCSV.Length >= KEY_DELIM.Length) {
                keysCSV = keysCSV.Remove(keysCSV.Length - KEY_DELIM.Length, KEY_DELIM.Length);
            }
            _database.SetString(STORAGE_PREFIX + KEYSTORAGE_ID, keysCSV, false);
            if (writeToDisk)
            {
                _database.PersistData();
            }
        }

        #endregion Data Handling

        #region Provider members

        /// <summary>
        /// Creates the table. HasKey, the getters, GetKeys, RegisterProvider and the download merge
        /// all read it, so this must run first.
        /// </summary>
        public void Start()
        {
            _data = new Dictionary<object, string>();
        }

        public void Awake()
        {
            // The fetch is asynchronous, so the table only needs to exist by the time the download
            // finishes.
            if (_connectOnStart)
            {
                RefreshDatabase();
            }
        }
        
        /// <summary>
        /// Saves the current table, net values included, so the next run can read them in
        /// RegisterProvider before any download.
        /// </summary>
        public void Destroy()
        {
            if (_database != null) {
                WriteToLocalDatabase();
            }
        }

        #endregion Provider members

        #region Public API

        public bool HasKey(object key)
        {
            return _data.ContainsKey(key);
        }

        /// <summary>
        /// Each typed getter returns def for a missing key and also for a value that fails to
        /// parse, logging the exception instead of throwing.
        /// </summary>
        public float GetFloat(object key, float def)
        {
            try
            {
                return (HasKey(key) ? float.Parse(_data[key]) : def);
            }
            catch (Exception e) {
                Debug.LogWarning(e.ToString());
                return def;
            }
        }

        public long GetLong(object key, long def)
        {
            try
            {
                return (HasKey(key) ? long.Parse(_data[key]) : def);
            }
            catch (Exception e) {
                Debug.LogWarning(e.ToString());
                return def;
            }
        }

        public int GetInt(object key, int def)
        {
            try
            {
                return (HasKey(key) ? int.Parse(_data[key]) : def);
            }
            catch (Exception e) {
                Debug.LogWarning(e.ToString());
                return def;
            }
        }

        public string GetString(object key, string def)
        {
            try
            {
                return (HasKey(key) ? _data[key] : def);
            }
            catch (Exception e) {
                Debug.LogWarning(e.ToString());
                return def;
            }
        }

        public bool GetBool(object key, bool def)
        {
            try
            {
                return (HasKey(key) ? bool.Parse(_data[key]) : def);
            }
            catch (Exception e) {
                Debug.LogWarning(e.ToString());
                return def;
            }
        }

        /// <summary>
        /// Returns a fresh array, so later changes to the table do not alter it.
        /// </summary>
        public string[] GetKeys()
        {
            var keys = new string[_data.Keys.Count];
            _data.Keys.CopyTo(keys, 0);
            return keys;
        }

        #endregion Public API

        #region Dependency Injection

        /// <summary>
        /// Passing null clears the registered service, after which Destroy skips saving.
        /// </summary>
        public void RegisterProvider(IPersistencyService provider)
        {
            _database = provider;
            if (_database == null)
            {
                return;
            }
            Debug.Log("[NetConfigProvider] Database registered!");
            // When a download has already filled the table, its values are snapshotted, the cached
            // values are read over them, and the snapshot is merged back. As a result, fresh net
            // values win and cached keys absent from the download are kept.
            if (_data.Count > 0)
            {
                var netData = new Dictionary<object, string>(_data);
                // Read data from local store, overwrite net values with newly read data
                ReadFromLocalDatabase();
                SyncDatabase(netData);
            } else {
                // Read data from local store without any overwrites
                ReadFromLocalDatabase();
            }
        }

        public EventBroadcaster<NetConfigEvent> Broadcaster { get { return _broadcaster; } }

        #endregion Dependency Injection
    }
}
