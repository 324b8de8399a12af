/*
 * Holds an ordered list of plugins and acts as a single IPlugin that forwards each written message
 * to all of them, in the order they were added. Lookups and the duplicate check compare a plugin's
 * exact runtime type. A subclass therefore never matches its base type, and at most one plugin of
 * each concrete type can be registered.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace BrataRen.Framework.Logger.Plugin {
    public class PluginContainer: IPlugin {
        private List<IPlugin> plugins = new List<IPlugin>();

        /// <summary>
        /// Throws ArgumentException if a plugin of the same concrete type is already present, even
        /// when it is a different instance.
        /// </summary>
        public void AddPlugin  (IPlugin i_plugin) {
            if (this.HasPlugin(i_plugin.GetType())) {
                throw new ArgumentException("The plugin of " + i_plugin.GetType().ToString() + " is already added.");
            }
            this.plugins.Add(i_plugin);
        }

        /// <summary>
        /// Removes by instance; an instance that is not in the list is ignored.
        /// </summary>
        public void RemovePlugin (IPlugin i_plugin) {
            if (this.plugins.Contains(i_plugin)) {
                this.plugins.Remove(i_plugin);
            }
        }
        
        public void ClearPlugins () {
            this.plugins.Clear();
        }

        public bool HasPlugin () {
            return this.plugins.Count > 0;
        }
        
        public bool HasPlugin<T> () {
            return this.HasPlugin(typeof(T));
        }
        
        public bool HasPlugin (Type i_type) {
            
            bool result = false;
            
            int countPlugins = this.plugins.Count;
            
            for (int i = 0; i < countPlugins; ++i) {
                if (this.plugins[i].GetType() == i_type) {
                    result = true;
                    break;
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Returns default(T), which is null for reference types, when no plugin's type equals T
        /// exactly. The cast goes through object because T is unconstrained.
        /// </summary>
        public T GetPlugin<T> () {
            
            T result;
            
            result = default(T);
            
            int countPlugins = this.plugins.Count;
            
            for (int i = 0; i < countPlugins; ++i) {
                if (this.plugins[i].GetType() == typeof(T)) {
                    result = (T)(object)this.plugins[i];
                    break;
                }
            }
            return result;
        }
        
        public IPlugin GetPlugin (Type i_type) {
            
            IPlugin result = null;
            
            int countPlugins = this.plugins.Count;
            
            for (int i = 0; i < countPlugins; ++i) {
                if (this.plugins[i].GetType() == i_type) {
                    result = this.plugins[i];
                    break;
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// No filtering happens here, since each plugin decides for itself. An exception from one
        /// plugin stops delivery to the plugins after it.
        /// </summary>
        public void Write(LogFormatter i_logFormatter) {
            
            int countPlugins = this.plugins.Count;
            
            for (int i = 0; i < countPlugins; i++) {
                this.plugins.ElementAt(i).Write(i_logFormatter);
            }
        }
    }
}
