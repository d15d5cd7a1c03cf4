using System;
using System.Collections.Generic;
using UnityEngine;

namespace Observer
{
    /// <summary>
    /// Lives in the scene that uses it: the first use makes one, and it goes with its scene, and so
    /// do the scene's listeners.
    /// </summary>
    public class EventDispatcher : MonoBehaviour
    {
        private static EventDispatcher s_instance;

        private Dictionary<EventID, Action<object>> _listeners = new Dictionary<EventID, Action<object>>();

        public static EventDispatcher Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
                }
                return s_instance;
            }
        }

        public void RegisterListener(EventID eventID, Action<object> callback)
        {
            Action<object> current;
            _listeners.TryGetValue(eventID, out current);
            _listeners[eventID] = current + callback;
        }

        public void RemoveListener(EventID eventID, Action<object> callback)
        {
            Action<object> current;
            if (_listeners.TryGetValue(eventID, out current))
            {
                _listeners[eventID] = current - callback;
            }
        }

        public void PostEvent(EventID eventID, object param = null)
        {
            Action<object> callback;
            if (_listeners.TryGetValue(eventID, out callback) && callback != null)
            {
                callback(param);
            }
            else
            {
                Common.Log("PostEvent {0}: no listener", eventID);
            }
        }
    }
}
