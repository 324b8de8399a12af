/*
 * Fluent filling of the Context: Create().BeginContext(name).PutData(key, value, readOnly)...
 * .EndContext(). The data of a context is handed to the Context when the context is ended.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Context
{
    public class ContextBuilder
    {
        private string currentContextName;
        /// <summary>
        /// Each entry pairs a key with its value and read-only flag, in the order put; none of them
        /// reaches the Context before EndContext.
        /// </summary>
        private readonly List<KeyValuePair<string, KeyValuePair<object, bool>>> pendingData = new List<KeyValuePair<string, KeyValuePair<object, bool>>>();

        private ContextBuilder() { }

        public static ContextBuilder Create()
        {
            return new ContextBuilder();
        }

        public ContextBuilder BeginContext(string i_contextName)
        {
            currentContextName = i_contextName;
            // Entries still pending from an earlier BeginContext with no EndContext are dropped
            // here.
            pendingData.Clear();
            return this;
        }

        public ContextBuilder PutData(string i_key, object i_value, bool i_isReadOnly)
        {
            pendingData.Add(new KeyValuePair<string, KeyValuePair<object, bool>>(i_key, new KeyValuePair<object, bool>(i_value, i_isReadOnly)));
            return this;
        }

        public ContextBuilder EndContext()
        {
            var context = Context.GetInstance();
            // Entries are put in order, so for a repeated key the last put wins. If an earlier put
            // was read-only, Context keeps the first value and logs a warning.
            foreach (var data in pendingData)
                context.PutData(currentContextName, data.Key, data.Value.Key, data.Value.Value);

            pendingData.Clear();
            // Reset so the same builder can begin another context.
            currentContextName = null;
            return this;
        }
    }
}
