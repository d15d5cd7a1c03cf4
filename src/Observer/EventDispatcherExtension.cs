/*
 * Lets any MonoBehaviour register, remove and post Observer events with this-style calls. Every
 * call goes to the one shared EventDispatcher.Instance, whichever component makes it.
 */
using UnityEngine;
using System;

namespace Observer
{
    public static class EventDispatcherExtension
    {
        public static void RegisterListener(this MonoBehaviour listener, EventID eventID, Action<System.Object> callback)
        {
            EventDispatcher.Instance.RegisterListener(eventID, callback);
        }

        public static void RemoveListener(this MonoBehaviour listener, EventID eventID, Action<System.Object> callback)
        {
            EventDispatcher.Instance.RemoveListener(eventID, callback);
        }

        public static void PostEvent(this MonoBehaviour listener, EventID eventID, System.Object param)
        {
            EventDispatcher.Instance.PostEvent(eventID, param);
        }

        /// <summary>
        /// Posting without a parameter sends null, so listeners of such events must accept a null
        /// argument.
        /// </summary>
        public static void PostEvent(this MonoBehaviour sender, EventID eventID)
        {
            EventDispatcher.Instance.PostEvent(eventID, null);
        }
    }
}
