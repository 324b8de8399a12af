 /*
  * Keeps a local cache of key/value data, split into buckets by value type, and mirrors every
  * write to a list of registered storage adapters. Setters and the indexer write the cache first,
  * then each adapter, each call wrapped so one failing adapter does not stop the rest, then fire
  * listeners. Getters answer only from the cache and afterwards compare the result with each
  * future adapter, reporting a mismatch once per key as an analytics event. SyncDatabases, run on
  * Awake, Destroy and whenever an adapter is added or removed, first pushes the whole cache to
  * every adapter and then pulls keys from the non-future adapters back in.
  */
 using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Analytics;

using UnityEngine;

using Object = System.Object;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Framework class to enable uniform access to data in a data-safe way.
    /// 
    /// The Persistency manager handles access and function calls to the available Data Adapters (Backends).
    /// Its main concepts are to guarantee integrity over all DBs and to provide seamless access to data (local vs remote copies are hidden).
    /// 
    /// Storage-Adapters in general can be divided into two types: local and remote. While local storage types are per definition
    /// almost instantly available, remote tasks may take a while due to networking. In addition, they may not even be available at all depending on network situations.
    /// 
    /// While Persistency Manager is expected to keep local and remote adapters in sync these difference is accounted for by persisting a local cache 
    /// whose access will deliver always the most up-to-date value a manager has.
    /// 
    /// When calling Setter methods or the index accessor, they are stored in local cache and passed along
    /// to every DB that is registered at the time.
    /// 
    /// When adding a new DB at runtime, /SyncDatabases/ is called right after adding it in order to ensure full access to all data that Manager has available.
    /// 
    /// Getter methods only read the local cache. Future adapters are queried solely to check the consistency of the data they hold.
    /// This implies that changes adapters have done at runtime will not have impact on the data a manager gives back to code querying it.
    /// Use Getter/Setter methods on the manager to avoid integrity issues across databases.
    /// </summary>
    public class PersistencyService : AbstractService, IPersistencyService
    {
        // BasicInformation: only one DB needs to handle requests; others are kept in sync
        // Local Cache is Nested with [Type]->[Object]->[Object].
        // This allows prevention of collisions in plist between data objects and its keys. (e.g. remember bug when having [long] 'A' and [int] 'A') 
        private readonly Dictionary<Type, Dictionary<Object, Object>> localCache = new Dictionary<Type, Dictionary<Object, Object>>();
        /// <summary>
        /// Every registered adapter, future ones included; writes go to them in list order.
        /// </summary>
        private readonly List<IDataStoreAdapter> adapters = new List<IDataStoreAdapter>();
        /// <summary>
        /// Subset of adapters that also implement IDataStoreAdapterFuture; they are checked on
        /// typed reads and skipped when pulling data into the cache.
        /// </summary>
        private readonly List<IDataStoreAdapterFuture> futureAdapters = new List<IDataStoreAdapterFuture>();
        /// <summary>
        /// Keys already reported as inconsistent; no method of this class removes entries, so each
        /// key is reported at most once per instance.
        /// </summary>
        private readonly List<object> dataInconsistencyLock = new List<object>();

        /// <summary>
        /// The five typed buckets must exist before any typed setter runs, because those setters
        /// index the bucket directly and would throw KeyNotFoundException otherwise. Unlike
        /// AddDatabase, duplicates in the array are not filtered.
        /// </summary>
        public PersistencyService(IDataStoreAdapter[] backEndDBs) : base(null)
        {
            this.localCache[typeof(int)] = new Dictionary<object, object>();
            this.localCache[typeof(long)] = new Dictionary<object, object>();
            this.localCache[typeof(float)] = new Dictionary<object, object>();
            this.localCache[typeof(string)] = new Dictionary<object, object>();
            this.localCache[typeof(bool)] = new Dictionary<object, object>();
            foreach(IDataStoreAdapter adapter in backEndDBs)
            {
                this.adapters.Add(adapter);
                if( adapter is IDataStoreAdapterFuture adapterWriteFuture )
                {
                    this.futureAdapters.Add( adapterWriteFuture );
                }
            }
        }

        #region Service

        private EventBroadcaster<object> _broadcaster = new EventBroadcaster<object>();

        public EventBroadcaster<object> Broadcaster
        {
            get
            {
                return this._broadcaster;
            }
        }

        /// <summary>
        /// The cache holds only empty buckets here unless written earlier, so the push writes
        /// nothing and the pull fills the cache from the adapters.
        /// </summary>
        public void Awake()
        {
            this.SyncDatabases();
        }

        public void Start()
        {
            logger.Info("Databases set up and ready!");
        }

        public void Destroy()
        {
            this.SyncDatabases();
        }
        #endregion
        #region Database Methods

        /// <summary>
        /// A duplicate adapter is ignored and triggers no sync.
        /// </summary>
        public void AddDatabase(IDataStoreAdapter toAdd)
        {
            if(!this.adapters.Contains(toAdd))
            {
                // Order:
                // 1.Add to adapters (to make sure events fire when changing locally now)
                // 2.Sync databases
                this.adapters.Add(toAdd);
                if( toAdd is IDataStoreAdapterFuture adapterWriteFuture )
                {
                    this.futureAdapters.Add( adapterWriteFuture );
                }
                this.SyncDatabases();
            }
        }

        public void RemoveDatabase(IDataStoreAdapter toRemove)
        {
            if(this.adapters.Contains(toRemove))
            {
                this.adapters.Remove(toRemove);
                // For a non-future adapter the cast yields null and List.Remove just returns
                // false.
                this.futureAdapters.Remove(toRemove as IDataStoreAdapterFuture);
                this.SyncDatabases();
            }
        }

        /// <summary>
        /// Example: cache {A:1}, new adapter holds {A:5, B:2}. The push sets A=1 on the adapter,
        /// the pull then reads A=1 and B=2, and B is written through the indexer to every adapter,
        /// so the cache value wins for A and B becomes known everywhere.
        /// </summary>
        public void SyncDatabases()
        {
            // local changes
            logger.Info("Syncing databases!");
            this.LocalToForeignSync(true);
            this.ForeignToLocalSync();
        }

        /// <summary>
        /// Writes every locally cached value to all registered adapters.
        /// </summary>
        /// <param name="flush">whether every adapter shall persist its data after writing</param>
        private void LocalToForeignSync(bool flush = false)
        {
            // The constructor and DeleteAll each create five buckets and nothing removes a bucket,
            // so this count is at least five.
            if(this.localCache.Count > 0)
            {
                foreach(IDataStoreAdapter adapter in this.adapters)
                {
                    foreach(System.Type key in this.localCache.Keys)
                    {
                        foreach(Object realKey in this.localCache[key].Keys)
                        {
                            // Typed values are read back through the typed getters, which also run
                            // the future-adapter consistency check once per key per adapter. Each
                            // write passes flush false so that at most one PersistData call per
                            // adapter follows.
                            if( key == typeof(int) ) 
                                adapter.SetInt(realKey, this.GetInt(realKey,0), false );
                            else if( key == typeof(float) )
                                adapter.SetFloat(realKey, this.GetFloat(realKey, 0), false );
                            else if( key == typeof(long) )
                                adapter.SetLong(realKey, this.GetLong(realKey, 0), false );
                            else if( key == typeof(bool) )
                                adapter.SetBool(realKey, this.GetBool(realKey, false), false );
                            else if( key == typeof(string) )
                                adapter.SetString(realKey, this.GetString(realKey, string.Empty), false);
                            else
                                adapter[realKey] = this.localCache[key][realKey];
                        }
                    }
                    // Called once per adapter after all of its keys have been written.
                    if( flush )
                        adapter.PersistData();

                }
            }
        }
        
        private void ForeignToLocalSync()
        {
            foreach(IDataStoreAdapter adapter in this.adapters)
            {
                // Skip sync and evaluation here for future adapters
                if( adapter is IDataStoreAdapterFuture )
                    continue;
                // Only non-future adapters reach here. Assigning through this class's indexer puts
                // the value in the bucket of its runtime type and also writes it back to every
                // adapter, the source included, and fires listeners.
                foreach(Object key in adapter.GetKeys())
                {
                    // Only values the adapter actually holds are written back to the local cache
                    if(adapter[key,null] != null)
                    {
                        this[key] = adapter[key,null];
                    }
                }
            }
        }
        #endregion
        #region Data Adapter
        /// <summary>
        /// Lets the indexer setter store value types beyond the five pre-created buckets by
        /// creating their bucket on first use.
        /// </summary>
        private void CheckType(System.Type typeToCheck)
        {
            if(!this.localCache.ContainsKey(typeToCheck))
            {
                this.localCache.Add(typeToCheck, new Dictionary<Object, Object>());
            }
        }

        /// <summary>
        /// Linear scan over buckets that returns the first bucket holding the key, or null when no
        /// bucket does.
        /// </summary>
        private System.Type GetTypeForKey(Object key)
        {
            foreach(System.Type currentKey in this.localCache.Keys)
            {
                if(this.localCache[currentKey].ContainsKey(key))
                {
                    return currentKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Catches and logs any exception so a throwing adapter does not stop the loop from
        /// reaching the adapters after it.
        /// </summary>
        private void ExecDbMethod( IDataStoreAdapter db, Action<IDataStoreAdapter> callable )
        {
            try
            {
                callable(db);
            }
            catch(Exception ex)
            {
                logger.Warning($"Future adapter got exception while writing: '{ex.Message}' when execution a command. Adapter: {db} Trace: {ex.StackTrace}");
            }
        }
        #region IWDataStore: Setter
        /// <summary>
        /// Cache first, then adapters, then listeners; flush is passed on so each adapter decides
        /// whether to persist immediately.
        /// </summary>
        public void SetFloat(Object key, float valueToSet, bool flush = false)
        {
            this.localCache[typeof(float)][key] = valueToSet;
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod(currentAdapter, ((adapter) => { adapter.SetFloat(key, valueToSet, flush); } ) );
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetLong(Object key, long valueToSet, bool flush = false)
        {
            this.localCache[typeof(long)][key] = valueToSet;
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod( currentAdapter, ((adapter) => { adapter.SetLong(key, valueToSet, flush); } ) );
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetInt(Object key, int valueToSet, bool flush = false)
        {
            this.localCache[typeof(int)][key] = valueToSet;
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod( currentAdapter,  ((adapter) => { adapter.SetInt(key, valueToSet, flush); } ) );
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetString(Object key, string valueToSet, bool flush = false)
        {
            this.localCache[typeof(string)][key] = valueToSet;
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod( currentAdapter,  ((adapter) => { adapter.SetString(key, valueToSet, flush); } ) );
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetBool(Object key, bool valueToSet, bool flush = false)
        {
            this.localCache[typeof(bool)][key] = valueToSet;
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod( currentAdapter, ((adapter) => { adapter.SetBool(key, valueToSet, flush); } ) );
            }
            this.FireListeners(key, valueToSet);
        }
        #endregion
        #region IDataStoreAdapter

        /// <summary>
        /// Removes the key from every bucket, whatever its type, then from each adapter; no
        /// listeners are fired.
        /// </summary>
        public void Remove(Object key)
        {
            foreach(Dictionary<Object, Object> typedCache in this.localCache.Values)
            {
                typedCache.Remove(key);
            }

            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod( currentAdapter, ((adapter) => { adapter.Remove(key); } ) );
            }
        }

        /// <summary>
        /// Concatenates the keys of all buckets; a key present in two buckets appears twice. count
        /// ends equal to allKeys.Count.
        /// </summary>
        public Object[] GetKeys()
        {
            int count = 0;
            System.Collections.Generic.List<Object> allKeys = new System.Collections.Generic.List<Object>();
            foreach(System.Type key in this.localCache.Keys)
            {
                count += this.localCache[key].Keys.Count;
                allKeys.AddRange(this.localCache[key].Keys);
            }
            Object[] keys = new Object[count];
            allKeys.CopyTo(keys, 0);
            return keys;
        }

        /// <summary>
        /// Only forwards to the adapters; the local cache itself is not stored anywhere by this
        /// method.
        /// </summary>
        public void PersistData()
        {
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                this.ExecDbMethod( currentAdapter, ((adapter) => { adapter.PersistData(); } ) );
            }
        }

        /// <summary>
        /// Buckets are recreated because typed setters need them; buckets for other value types are
        /// dropped and come back through CheckType. Keys already in dataInconsistencyLock stay
        /// there.
        /// </summary>
        public void DeleteAll()
        {
            this.localCache.Clear();
            this.localCache[typeof(int)] = new Dictionary<Object, Object>();
            this.localCache[typeof(long)] = new Dictionary<Object, Object>();
            this.localCache[typeof(float)] = new Dictionary<Object, Object>();
            this.localCache[typeof(string)] = new Dictionary<Object, Object>();
            this.localCache[typeof(bool)] = new Dictionary<Object, Object>();
            foreach(IDataStoreAdapter currentAdapter in this.adapters)
            {
                ExecDbMethod(currentAdapter, ((adapter) => { adapter.DeleteAll(); } ));
            }
        }
        #endregion
        #region IWDataStore: Setter
        /// <summary>
        /// The bucket is chosen from the runtime type of the value, so this["x"] = 3 lands in the
        /// int bucket like SetInt, while 3L lands in the long bucket. A null value throws at
        /// GetType before anything is stored.
        /// </summary>
        public Object this[Object key]
        {
            set
            {
                System.Type keyType = value.GetType();
                this.CheckType(keyType);
                localCache[keyType][key] = value;
                foreach(IDataStoreAdapter currentAdapter in this.adapters)
                {
                    this.ExecDbMethod( currentAdapter, ((adapter) => { adapter[key] = value; } ) );
                }
                this.FireListeners(key, value);
            }
        }
        #endregion
        #region IRDataStore: Getter

        /// <summary>
        /// Additional data quality checks
        /// </summary>
        private void CheckDataInconsistenciesForFutureAdapters<T>( DataInconsistencyDelegate dataInconsistencyDelegate, Object key, T def, T value )
        {
            // The delegate returns true when the adapter agrees with the cache value; false sends
            // an event. An exception from one adapter is logged and the loop moves on to the next.
            foreach( IDataStoreAdapterFuture futureAdapter in this.futureAdapters )
            {
                try
                {
                    if(!dataInconsistencyDelegate.Invoke(futureAdapter) )
                    {
                        this.SendAdapterFailureEvent<T>( key, value, futureAdapter );
                    }
                }
                catch(Exception ex)
                {
                    logger.Warning($"Future adapter got exception while reading: '{ex.Message}' when execution a command. Adapter: {futureAdapter} Trace: {ex.StackTrace}");
                }
            }
        }


        /// <summary>
        /// Returns the raw cached object with no type conversion and no consistency check, or
        /// defaultValue when no bucket holds the key.
        /// </summary>
        public Object this[Object key, Object defaultValue] {
            get
            {
                System.Type keyType = this.GetTypeForKey(key);
                return keyType != null ? localCache[keyType][key] : defaultValue;
            }
        }

        /// <summary>
        /// GetTypeForKey already returns null for an absent key, so this amounts to checking
        /// whether any bucket holds it.
        /// </summary>
        public bool HasKey(Object key)
        {
            System.Type keyType = this.GetTypeForKey(key);
            return keyType != null && localCache[keyType].ContainsKey(key);
        }

        /// <summary>
        /// A key absent from every bucket gives null here, which never equals a requested type, so
        /// this returns false for it.
        /// </summary>
        private bool VerifyKeyType(Object key, System.Type verificationKey)
        {
            System.Type keyType = this.GetTypeForKey(key);
            if(verificationKey != keyType)
            {
                logger.Debug("Key Type verification failed for "+key+". Actual Type: "+keyType+" Wanted Type: "+verificationKey);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// An absent key yields def but is still checked against future adapters. A key stored
        /// under another type returns def early without any check; for example a key set with
        /// SetInt(k, 3) gives GetFloat(k, 0) == 0. Values pass through ToString and Parse, and a
        /// parse failure keeps def and logs. Floats are compared with Mathf.Approximately rather
        /// than ==.
        /// </summary>
        public float GetFloat(Object key, float def)
        {
            float value = def;
            if(HasKey(key))
            {
                if(!VerifyKeyType(key, typeof(float)))
                {
                    return value;
                }
                try
                {
                    value = float.Parse(localCache[typeof(float)][key].ToString());
                }
                catch(Exception ex)
                {
                    logger.Warning("Data casting failed with following error: " + ex.Message + " Trace: " + ex.StackTrace );
                }
            }
            CheckDataInconsistenciesForFutureAdapters( ((futureAdapter) => Mathf.Approximately(futureAdapter.GetFloat(key,def), value ) ), key, def, value  );
            return value;
        }

        /// <summary>
        /// Same flow as GetFloat, with exact equality for the future-adapter comparison.
        /// </summary>
        public long GetLong(Object key, long def)
        {
            long value = def;
            if(HasKey(key))
            {
                if(!VerifyKeyType(key, typeof(long)))
                {
                    return value;
                }
                try
                {
                    value = long.Parse(localCache[typeof(long)][key].ToString());
                }
                catch(Exception ex)
                {
                    logger.Warning("Data casting failed with following error: " + ex.Message + " Trace: " + ex.StackTrace );
                }
            }
            CheckDataInconsistenciesForFutureAdapters( ((futureAdapter) => futureAdapter.GetLong(key,def) == value ), key, def, value  );
            return value;
        }

        /// <summary>
        /// Same flow as GetFloat; a value outside int range fails in int.Parse and def is kept.
        /// </summary>
        public int GetInt(Object key, int def)
        {
            int value = def;
            if(HasKey(key))
            {
                if(!VerifyKeyType(key, typeof(int)))
                {
                    return value;
                }
                try
                {
                    value = int.Parse(localCache[typeof(int)][key].ToString());
                }
                catch(Exception ex)
                {
                    logger.Warning("Data casting failed with following error: " + ex.Message + " Trace: " + ex.StackTrace );
                }
            }
            CheckDataInconsistenciesForFutureAdapters( ((futureAdapter) => futureAdapter.GetInt(key,def) == value ), key, def, value  );
            return value;
        }

        /// <summary>
        /// No parsing is needed; == on strings compares contents, so an absent key with a null
        /// default matches an adapter that also returns null.
        /// </summary>
        public string GetString(Object key, string def)
        {
            string value = def;
            if(HasKey(key))
            {
                if(!VerifyKeyType(key, typeof(string)))
                {
                    return value;
                }
                try
                {
                    value = localCache[typeof(string)][key].ToString();
                }
                catch(Exception ex)
                {
                    logger.Warning("Data casting failed with following error: " + ex.Message + " Trace: " + ex.StackTrace );
                }
            }
            CheckDataInconsistenciesForFutureAdapters( ((futureAdapter) => futureAdapter.GetString(key,def) == value ), key, def, value  );
            return value;
        }

        /// <summary>
        /// bool.Parse accepts the "True"/"False" text that ToString produces for a stored bool.
        /// </summary>
        public bool GetBool(Object key, bool def)
        {
            bool value = def;
            if(HasKey(key))
            {
                if(!VerifyKeyType(key, typeof(bool)))
                {
                    return value;
                }
                try
                {
                    value = bool.Parse(localCache[typeof(bool)][key].ToString());
                }
                catch(Exception ex)
                {
                    logger.Warning("Data casting failed with following error: " + ex.Message + " Trace: " + ex.StackTrace );
                }
            }
            CheckDataInconsistenciesForFutureAdapters( ((futureAdapter) => futureAdapter.GetBool(key,def) == value ), key, def, value  );
            return value;
        }
        #endregion
        #endregion


        /// <summary>
        /// The lock is per key, not per adapter: once a key is reported for one adapter, later
        /// mismatches on that key from any adapter are suppressed.
        /// </summary>
        private void SendAdapterFailureEvent<T>( Object key, T value, IDataStoreAdapterFuture futureAdapter )
        {
            if( this.dataInconsistencyLock.Contains(key) )
            {
                return;
            }
            this.dataInconsistencyLock.Add(key);
            // value is the cache value, not the adapter's; the adapter adds its own entries
            // through FillPayloadForKey.
            Dictionary<string,string> payload = new Dictionary<string,string>();
            payload["adapter"]=futureAdapter.Name;
            payload["storage_key"]=key.ToString();
            payload["actual_data"]=value==null?"NULL":value.ToString();
            payload["actual_data_type"]=typeof(T).ToString();
            futureAdapter.FillPayloadForKey(key, payload);
            // The analytics service is looked up at send time through the ServiceLocator, not held
            // by this class.
            ServiceLocator.Instance.GetService<IAnalyticsService>().TrackEvent("data_adapter_inconsistency", payload );
            return;
        }

        /// <summary>
        /// Returns true when the given future adapter agrees with the value read from the cache.
        /// </summary>
        delegate bool DataInconsistencyDelegate( IDataStoreAdapterFuture adapterFuture );
    }
}
