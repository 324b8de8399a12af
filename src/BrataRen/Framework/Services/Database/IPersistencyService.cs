/*
 * The game's key/value store as a service (GameServices.GetDB()). Setters pass the value to every
 * adapter, and with save set the adapters write it to their storage at once. Getters called with
 * the key alone give the type's default for an absent key. Listeners hear each key that is set.
 */
namespace BrataRen.Framework.Services.Database
{
    public interface IPersistencyService : IService, IListenable<object>
    {
        void AddDatabase(IDataStoreAdapter toAdd);
        void RemoveDatabase(IDataStoreAdapter toRemove);
        void SyncDatabases();

        void SetFloat(object key, float valueToSet, bool save = false);
        void SetLong(object key, long valueToSet, bool save = false);
        void SetInt(object key, int valueToSet, bool save = false);
        void SetString(object key, string valueToSet, bool save = false);
        void SetBool(object key, bool valueToSet, bool save = false);
        object this[object key] { set; }

        float GetFloat(object key, float def = 0f);
        long GetLong(object key, long def = 0L);
        int GetInt(object key, int def = 0);
        string GetString(object key, string def = null);
        bool GetBool(object key, bool def = false);
        object this[object key, object defaultValue] { get; }

        bool HasKey(object key);
        object[] GetKeys();
        void Remove(object key);
        void PersistData();
        void DeleteAll();
    }
}
