using System;
using System.Collections.Generic;

/// EVENT DISPATCHER
///
/// Responsible of the lifecycle of all registred event dispatchers on the system.
///
/// HOW TO USE:
/// You can register event key by using *EventDispatcher.AddEventListener( EVENT_TYPE , HANDLER )* like the example below...
/// <code>
///     EventDispatcher.AddEventListener(MGGatewayManager.EVENT_GATEWAY_INITIALIZED, handler_MGGatewayManager_EVENT_GATEWAY_INITIALIZED);
/// </code>
///
/// Example handler signature:
/// <code>
///   void handler_MGGatewayManager_EVENT_GATEWAY_INITIALIZED( string i_eventType, Dictionary<string, object> i_payload ){
///       //DO SOMETHING HERE
///   }
/// </code>
///
/// To remove event listeners, you can call *EventDispatcher.RemoveEventListener( EVENT_TYPE , HANDLER )* like below...
/// <code>
///     //Also you can stop listening an event by using...
///     EventDispatcher.RemoveEventListener(MGGatewayManager.EVENT_GATEWAY_INITIALIZED, handler_MGGatewayManager_EVENT_GATEWAY_INITIALIZED);
/// </code>
///
/// To dispatch an event, you can call *EventDispatcher.DispatchEvent( EVENT_TYPE , OPTIONAL_PAYLOAD )* like below...
///  <code>
///      Dictionary<string,object> payload = new Dictionary<string,object>();
///      payload.Add( "RESULT" , JsonUtility.ToJson( someValueObject ) );
///
///      //DISPATCH AN EVENT
///      EventDispatcher.DispatchEvent(MGGatewayManager.EVENT_GET_PLAYER_DATA_SUCCESS , payload);
///  </code>
///
namespace BrataRen.Framework.Core.EventSystem
{
    public static class EventDispatcher {
        public delegate void EventDispatchAction(string i_eventType, Dictionary<string,object> i_eventPayload);

        private static readonly Dictionary<string, List<EventLisenerData>> eventBinderMap = new Dictionary<string, List<EventLisenerData>>();

        public static string AddEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction, bool i_dispatchOnce = false) {
            string listenerRef = null;

            //---

            if (!string.IsNullOrEmpty(i_eventType) && i_dispatchCallbackAction != null) {
                if (!eventBinderMap.ContainsKey(i_eventType)) {
                    listenerRef = Guid.NewGuid().ToString();
                    eventBinderMap[i_eventType] = new List<EventLisenerData>() {
                        new EventLisenerData(i_eventType, i_dispatchCallbackAction, listenerRef, i_dispatchOnce)
                    };
                }
                else {
                    listenerRef = Guid.NewGuid().ToString();
                    eventBinderMap[i_eventType].Add(new EventLisenerData(i_eventType, i_dispatchCallbackAction, listenerRef, i_dispatchOnce));
                }
            }

            return listenerRef;
        }

        public static void RemoveEventListener(string i_eventType, string i_listenerRef) {
            if (!string.IsNullOrEmpty(i_eventType) && !string.IsNullOrEmpty(i_listenerRef) && eventBinderMap.ContainsKey(i_eventType)) {
                lock (eventBinderMap) {
                    var delIdx = -1;

                    for (var i = 0; i < eventBinderMap[i_eventType].Count; i++) {
                        if (eventBinderMap[i_eventType][i].ListenerRef == i_listenerRef) {
                            delIdx = i;
                            break;
                        }
                    }
                    if (delIdx >= 0)
                        eventBinderMap[i_eventType].RemoveAt(delIdx);
                }
            }
        }

        public static void RemoveEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction) {
            if (!string.IsNullOrEmpty(i_eventType) && i_dispatchCallbackAction != null && eventBinderMap.ContainsKey(i_eventType)) {
                lock (eventBinderMap) {
                    var delIdx = -1;

                    for (var i = 0; i < eventBinderMap[i_eventType].Count; i++) {
                        if (eventBinderMap[i_eventType][i].DispatchCallback.Equals(i_dispatchCallbackAction)) {
                            delIdx = i;
                            break;
                        }
                    }
                    if (delIdx >= 0)
                        eventBinderMap[i_eventType].RemoveAt(delIdx);
                }
            }
        }

        public static void DispatchEvent(string i_eventType, Dictionary<string,object> i_eventPayload = null) {
            if (!string.IsNullOrEmpty(i_eventType) && eventBinderMap.ContainsKey(i_eventType) && eventBinderMap[i_eventType] != null) {
                //REV-IE iteration
                for (var i = eventBinderMap[i_eventType].Count - 1; i >= 0;--i) {
                    //A callback may have removed more than itself
                    if (i >= eventBinderMap[i_eventType].Count)
                        continue;
                    var listener = eventBinderMap[i_eventType][i];

                    //---

                    if (listener != null && listener.DispatchCallback != null) {
                        listener.DispatchCallback(listener.EventType, i_eventPayload);

                        //CHECK IF THIS IS A DISPATCH ONCE CALLBACK
                        if (listener.DispatchOnce)
                            EventDispatcher.RemoveEventListener(listener.EventType, listener.ListenerRef);
                    }
                }
            }
        }

        public static int EventListenerCountByType(string i_eventType) {
            var listenerCount = 0;

            if (!string.IsNullOrEmpty(i_eventType) && eventBinderMap.ContainsKey(i_eventType) && eventBinderMap[i_eventType] != null)
                listenerCount = eventBinderMap[i_eventType].Count;

            return listenerCount;
        }
    }

    internal class EventLisenerData
    {
        private EventLisenerData() {
        }

        public EventLisenerData(string i_eventType, EventDispatcher.EventDispatchAction i_dispatchCallback, string i_listenerRef, bool i_dispatchOnce = false) {
            EventType = i_eventType;
            DispatchCallback = i_dispatchCallback;
            ListenerRef = i_listenerRef;
            DispatchOnce = i_dispatchOnce;
        }
        public string EventType { get; private set; }

        public EventDispatcher.EventDispatchAction DispatchCallback { get; private set; }

        public string ListenerRef { get; private set; }

        public bool DispatchOnce { get; private set; }
    }
}
