// Stand-in for UnityEngine.Events: UnityEvent with listeners added in code and persistent calls set in
// a prefab (a target component and the name of its method, with an optional argument), UnityAction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIns;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A call written in a prefab: the target's method by name, with the argument given there (if any).
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == methodName);
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == (argument != null ? 1 : eventArgs.Length))
                         ?? methods.FirstOrDefault(m => m.GetParameters().Length <= 1);
            if (method == null) { Debug.LogError("Missing method " + target.GetType().Name + "." + methodName); return; }
            var ps = method.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { argument != null ? Convert(argument, ps[0].ParameterType) : eventArgs.FirstOrDefault() };
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); }
        }

        static object Convert(object v, Type t)
        {
            if (t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return Enum.Parse(t, "" + v);
            return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();
        public void RemoveAllListeners() { runtime.Clear(); }

        protected void Add(Delegate d) { if (runtime == null) runtime = new List<Delegate>(); runtime.Add(d); }

        protected void Fire(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(args);
            if (runtime == null) return;
            foreach (var d in runtime.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { Fire(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// Unity's UnityEvent&lt;T0&gt; also offers AddListener with a one-argument UnityAction;
        /// this stub has neither, so only its persistent calls, or listeners added from a subclass,
        /// receive the argument.
        /// </summary>
        public void Invoke(T0 arg0) { Fire(arg0); }
    }
}
