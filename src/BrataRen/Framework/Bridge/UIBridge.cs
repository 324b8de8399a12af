/*
 * Wraps the string-keyed event dispatcher with typed entry points for GameEvent and UIEvent
 * values. Each call turns the enum value into its name and forwards that name, with any parameter
 * dictionary, to publish, subscribe or unsubscribe.
 */
using System.Collections.Generic;
using BrataRen.Framework.Core.EventSystem;

namespace BrataRen.Framework.Bridge
{
    internal static class UIBridge
    {
        public static void PublishEvent(GameEvent anEvent, Dictionary<string, object> parameters = null)
        {
            // Because only the name is used, a GameEvent and a UIEvent with the same name share
            // one channel.
            EventDispatcher.DispatchEvent(anEvent.ToString(), parameters);
        }

        public static void PublishEvent(UIEvent anEvent, Dictionary<string, object> parameters = null)
        {
            EventDispatcher.DispatchEvent(anEvent.ToString(), parameters);
        }

        public static void AddListener(UIEvent anEvent, EventDispatcher.EventDispatchAction dispatchAction)
        {
            EventDispatcher.AddEventListener(anEvent.ToString(), dispatchAction, false);
        }

        public static void AddListener(GameEvent anEvent, EventDispatcher.EventDispatchAction dispatchAction)
        {
            EventDispatcher.AddEventListener(anEvent.ToString(), dispatchAction, false);
        }

        /// <summary>
        /// Removal needs the same event name and the same delegate that were passed when the
        /// listener was added.
        /// </summary>
        public static void RemoveListener(UIEvent anEvent, EventDispatcher.EventDispatchAction dispatchAction)
        {
            EventDispatcher.RemoveEventListener(anEvent.ToString(), dispatchAction);
        }

        public static void RemoveListener(GameEvent anEvent, EventDispatcher.EventDispatchAction dispatchAction)
        {
            EventDispatcher.RemoveEventListener(anEvent.ToString(), dispatchAction);
        }
    }
}
