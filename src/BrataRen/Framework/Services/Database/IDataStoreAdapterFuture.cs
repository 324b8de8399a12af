using System.Collections.Generic;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// An adapter on trial: it is written like every adapter, but PersistencyService reads it only
    /// to compare what it holds with the data it gives back, and reports where they differ.
    /// </summary>
    public interface IDataStoreAdapterFuture : IDataStoreAdapter
    {
        string Name { get; }

        /// <summary>
        /// Adds what the adapter holds for the key to the payload of the inconsistency report.
        /// </summary>
        void FillPayloadForKey(object forKey, Dictionary<string, string> payload);
    }
}
