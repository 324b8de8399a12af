using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.DataTypes.EventSystem
{
    /// <summary>
    /// A JavaScript-style promise: the executor runs at once and is handed resolve and reject.
    /// The first of them to be called settles the promise; later calls are ignored. Then runs its
    /// callback with the resolved value, at once if already resolved, else when resolve comes.
    /// An exception thrown by the executor rejects the promise.
    /// </summary>
    public class Promise
    {
        private enum State { Pending, Resolved, Rejected }

        private State _state = State.Pending;
        private object _value;
        private readonly List<Action<object>> _onResolved = new List<Action<object>>();

        public Promise(Action<Action<object>, Action<object>> executor)
        {
            try
            {
                executor(Resolve, Reject);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Reject(e);
            }
        }

        public void Then(Action<object> onResolved)
        {
            if (_state == State.Resolved)
                onResolved(_value);
            else if (_state == State.Pending)
                _onResolved.Add(onResolved);
        }

        private void Resolve(object value)
        {
            if (_state != State.Pending) return;
            _state = State.Resolved;
            _value = value;
            var callbacks = _onResolved.ToArray();
            _onResolved.Clear();
            foreach (var callback in callbacks) callback(value);
        }

        private void Reject(object reason)
        {
            if (_state != State.Pending) return;
            _state = State.Rejected;
            _value = reason;
            _onResolved.Clear();
        }
    }
}
