using BrataRen.Framework.Common;

namespace BrataRen.Framework.Factory
{
	public abstract class AbstractFactory<K,V> : IFactory {
		private KeyValueContainer<K,V> factoryDataMap;

        protected bool initialized = false;

        private bool storeAsSingleton;

        protected bool instanceFactory = false;

        protected IFactoryInitalizer<V> initializer;

        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        protected AbstractFactory() {
        }

        /// <summary>
        /// INITIALIZER
        /// </summary>
        /// <param name="i_storeAsSingleton"></param>
        /// <returns></returns>
        public virtual bool Init(bool i_storeAsSingleton = false) {
            factoryDataMap = new KeyValueContainer<K,V>();
            initialized = true;
            storeAsSingleton = i_storeAsSingleton;
            return initialized;
        }

        /// <summary>
        /// OBJECT ADD METHOD
        /// </summary>
        /// <param name="i_objectKey"></param>
        /// <param name="i_objectValue"></param>
        public void Add(K i_objectKey, V i_objectValue) {
            if (initialized) {
                if (!storeAsSingleton) {
                    factoryDataMap.Put(i_objectKey, i_objectValue, false);
                } else {
                    if (!factoryDataMap.Contains(i_objectKey)) {
                        factoryDataMap.Put(i_objectKey, i_objectValue, false);
                    }
                }
            }
        }

        /// <summary>
        /// IS INITIALIZED
        /// </summary>
        /// <returns></returns>
        public bool IsInitialized() {
            return initialized;
        }

        /// <summary>
        /// OBJECT ACCESS METHOD
        /// </summary>
        /// <param name="i_objectKey"></param>
        /// <returns></returns>
        public V Get(K i_objectKey) {
            return initialized ? factoryDataMap.Get(i_objectKey) : default(V);
        }

        /// <summary>
        /// REMOVE METHOD - REMOVES AN OBJECT FROM FACTORY
        /// </summary>
        /// <param name="i_objectKey"></param>
        public void Remove(K i_objectKey) {
            if (initialized) {
                factoryDataMap.Remove(i_objectKey);
            }
        }

        /// <summary>
        /// CONTAINS METHOD
        /// </summary>
        /// <param name="i_objectKey"></param>
        /// <returns></returns>
        public bool Contains(K i_objectKey) {
            return initialized ? (i_objectKey != null && factoryDataMap.Contains(i_objectKey)) : false;
        }
       
        /// <summary>
        /// DESTROY METHOD
        /// </summary>
        /// <returns></returns>
        public bool Destroy() {
           return true;
        }

        public int Count() {
            return initialized ? factoryDataMap.Count() : 0;
        }
    }
}
