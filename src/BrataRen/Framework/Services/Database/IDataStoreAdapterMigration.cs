namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// An adapter that can copy every key of another adapter into itself.
    /// </summary>
    public interface IDataStoreAdapterMigration
    {
        void MigrateFrom(IDataStoreAdapter dataStoreAdapter, bool force = false);
    }
}
