// The stand-in engine's message sending (MonoBehaviour methods found by name, as the Unity engine
// finds them) and its main-thread SynchronizationContext, pumped by the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace StandIns
{
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (cache.TryGetValue((type, name), out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethodDefinition) { m = candidate; break; }
            cache[(type, name)] = m;
            return m;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

        // Calls the message if the behaviour has it; what it throws is logged, as the engine does.
        internal static object Send(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); return null; }
        }
    }

    // Continuations posted from any thread run on the frame loop's thread during the next frame.
    sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
        Thread mainThread;

        internal void Install()
        {
            mainThread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state) { queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == mainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }

        internal void Pump()
        {
            int n = queue.Count;
            KeyValuePair<SendOrPostCallback, object> item;
            while (n-- > 0 && queue.TryDequeue(out item))
            {
                try { item.Key(item.Value); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }
    }
}
