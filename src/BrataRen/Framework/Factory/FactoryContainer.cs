/*
 * Keeps a process-wide registry of factories by string key, in one static dictionary shared by all
 * the static methods. Register adds or replaces entries and Get looks them up. The Remove
 * overloads and Clear take entries out, and Destroy is called on a factory only when the caller
 * asks for it.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Factory
{
	public class FactoryContainer{
		//INSTANCE
		private static Dictionary<string, IFactory> factoryMap;

        static FactoryContainer()
        {
            factoryMap = new Dictionary<string, IFactory>();
        }

        private FactoryContainer() {
            factoryMap = new Dictionary<string, IFactory>();
        }

        /// <summary>
        /// REGISTER METHOD - REGISTERS A FACTORY TO CONTEXT
        /// </summary>
        /// <param name="i_factoryKey"></param>
        /// <param name="i_factoryToRegister"></param>
        /// <returns></returns>
        public static bool Register(string i_factoryKey, IFactory i_factoryToRegister) {
            return Register(i_factoryKey, i_factoryToRegister, true);
        }

        public static bool Register(string i_factoryKey, IFactory i_factoryToRegister, bool i_override) {
            bool result = false;
            if(factoryMap == null) factoryMap = new Dictionary<string, IFactory>();
            
            if (i_factoryKey != null && i_factoryKey.Length > 0 && i_factoryToRegister != null) {
                // With override set to false, an existing key keeps its factory and the call
                // returns false. A null or empty key, or a null factory, also returns false.
                if (i_override || (!i_override && !factoryMap.ContainsKey(i_factoryKey))) {
                    factoryMap[i_factoryKey] = i_factoryToRegister;
                    result = true;
                }
            }
            return result;
        }

        public static IFactory Get(string i_factoryKey) { 
            return((factoryMap != null && i_factoryKey != null && factoryMap.ContainsKey(i_factoryKey)) ? factoryMap[i_factoryKey] : null);
        }

        /// <summary>
        /// Detaches the factory without calling Destroy and returns it, or returns null if the key
        /// was absent.
        /// </summary>
        public static IFactory Remove(string i_factoryKey) {
            //GET
            IFactory factoryToRemove = Get(i_factoryKey);

            //REMOVE AND DO NOT DESTROY
            Remove(i_factoryKey, false);

            return factoryToRemove;
        }

        public static bool Remove(string i_factoryKey, bool i_destroyFactory) {
            bool result = false;
            if (factoryMap != null && i_factoryKey != null && factoryMap.ContainsKey(i_factoryKey)) {
                if (i_destroyFactory) {
                    //DESTROY BEFORE REMOVE
                    var factoryToRemove = factoryMap[i_factoryKey];
                    factoryToRemove.Destroy();
                }

                //REMOVE FINALLY
                result = factoryMap.Remove(i_factoryKey);
            }
            return result;
        }

        public static void Clear() {
            if (factoryMap != null) {
                // The keys are copied first because removing from a Dictionary while enumerating
                // it throws. Factories are removed here without Destroy being called.
                var keyArray = new List<string>(factoryMap.Keys);
                foreach (var key in keyArray) {
                    Remove(key);
                }
            }
        }

        public static int Size() {
            return factoryMap != null ? factoryMap.Count : 0;
        }
    }
}
