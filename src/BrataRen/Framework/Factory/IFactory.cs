/*
 * Sets the factory lifecycle contract of init, destroy and state check, plus a singleton key
 * provider and an initializer that supplies a list of data items.
 */
using System.Collections.Generic;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Factory
{
    public interface IFactory
    {
        bool Init(bool i_singletonFactory = false);
        bool Destroy();
        bool IsInitialized();
    }

    public interface ISingletonInstance
    {
        string GetSingletonKey();
    }
    
    public interface IFactoryInitalizer<V>
    {
        void Init();
        List<V> GetAllData();
    }
}
