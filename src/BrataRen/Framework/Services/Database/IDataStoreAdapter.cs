/*
 * The contracts of a data store: the writing half (IWDataStore), the reading half (IRDataStore)
 * and an adapter, which is both and holds the data of the PersistencyService in one backend.
 */
namespace BrataRen.Framework.Services.Database
{
    public interface IWDataStore
    {
        void SetFloat(object key, float valueToSet, bool flush = false);
        void SetLong(object key, long valueToSet, bool flush = false);
        void SetInt(object key, int valueToSet, bool flush = false);
        void SetString(object key, string valueToSet, bool flush = false);
        void SetBool(object key, bool valueToSet, bool flush = false);

        object this[object key] { set; }
    }

    public interface IRDataStore
    {
        float GetFloat(object key, float def);
        long GetLong(object key, long def);
        int GetInt(object key, int def);
        string GetString(object key, string def);
        bool GetBool(object key, bool def);

        bool HasKey(object key);
        object[] GetKeys();

        /// <summary>
        /// The value stored under key in its own type, or defaultValue.
        /// </summary>
        object this[object key, object defaultValue] { get; }
    }

    public interface IDataStoreAdapter : IWDataStore, IRDataStore, IListenable<object>
    {
        void Remove(object key);

        /// <summary>
        /// Writes what was set to the backend's storage.
        /// </summary>
        void PersistData();

        void DeleteAll();
    }
}
