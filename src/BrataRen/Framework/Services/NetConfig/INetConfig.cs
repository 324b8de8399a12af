/*
 * The remote string configuration: refreshed from its URL, cached in the registered persistence
 * service, read through typed getters with defaults. Listeners hear how a refresh ended.
 */
using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.NetConfig
{
    public enum NetConfigEvent
    {
        NETWORK_FETCH_COMPLETED,
        NETWORK_FETCH_FAILED
    }

    public interface INetConfig : IProvider, IListenable<NetConfigEvent>
    {
        DateTime? LastSync { get; }
        void RefreshDatabase(string url = "");
        void RegisterProvider(IPersistencyService provider);
        bool HasKey(object key);
        float GetFloat(object key, float def);
        long GetLong(object key, long def);
        int GetInt(object key, int def);
        string GetString(object key, string def);
        bool GetBool(object key, bool def);
        string[] GetKeys();
    }
}
