/*
 * The process-wide store of named contexts: each context is a set of key/value data that the app
 * puts in before its services start (ContextInitializer, GGApp) and that services read while
 * they start. A value put as read-only keeps its first value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Context
{
    public class Context
    {
        private static Context instance;

        private readonly Dictionary<string, Dictionary<string, object>> contextMap = new Dictionary<string, Dictionary<string, object>>();
        private readonly Dictionary<string, HashSet<string>> readOnlyKeys = new Dictionary<string, HashSet<string>>();

        private Context() { }

        public static Context GetInstance()
        {
            if (instance == null)
                instance = new Context();
            return instance;
        }

        public bool HasContext(string i_contextName)
        {
            return i_contextName != null && contextMap.ContainsKey(i_contextName);
        }

        public bool ContainsData(string i_contextName, string i_key)
        {
            return HasContext(i_contextName) && i_key != null && contextMap[i_contextName].ContainsKey(i_key);
        }

        /// <summary>
        /// Returns the value put under the key, or null when the context or the key is absent.
        /// </summary>
        public object GetData(string i_contextName, string i_key)
        {
            return ContainsData(i_contextName, i_key) ? contextMap[i_contextName][i_key] : null;
        }

        public void PutData(string i_contextName, string i_key, object i_value, bool i_isReadOnly)
        {
            if (!contextMap.ContainsKey(i_contextName))
            {
                contextMap[i_contextName] = new Dictionary<string, object>();
                readOnlyKeys[i_contextName] = new HashSet<string>();
            }

            if (readOnlyKeys[i_contextName].Contains(i_key))
            {
                Debug.LogWarning("Context \"" + i_contextName + "\": key \"" + i_key + "\" is read-only, value not changed.");
                return;
            }

            contextMap[i_contextName][i_key] = i_value;
            if (i_isReadOnly)
                readOnlyKeys[i_contextName].Add(i_key);
        }
    }
}
