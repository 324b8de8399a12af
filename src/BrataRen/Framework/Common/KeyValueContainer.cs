/*
 * A typed key/value map for the factories: Put keeps a value put as read-only, Get gives the
 * type's default for an absent key.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Common
{
    public class KeyValueContainer<K, V>
    {
        private readonly Dictionary<K, V> dataMap = new Dictionary<K, V>();
        private readonly HashSet<K> readOnlyKeys = new HashSet<K>();

        public void Put(K i_key, V i_value, bool i_isReadOnly)
        {
            if (readOnlyKeys.Contains(i_key))
                return;

            dataMap[i_key] = i_value;
            if (i_isReadOnly)
                readOnlyKeys.Add(i_key);
        }

        public V Get(K i_key)
        {
            V value;
            return dataMap.TryGetValue(i_key, out value) ? value : default(V);
        }

        public bool Contains(K i_key)
        {
            return dataMap.ContainsKey(i_key);
        }

        public void Remove(K i_key)
        {
            dataMap.Remove(i_key);
            readOnlyKeys.Remove(i_key);
        }

        public int Count()
        {
            return dataMap.Count;
        }
    }
}
