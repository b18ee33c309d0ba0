using System.Collections.Generic;
using System.Linq;

namespace Solretor.Events
{
    public interface EventListener<T>
    {
        void OnEvent(T e);
    }

    public static class EventRegister
    {
        public static void EventStartListening<T>(this EventListener<T> listener)
        {
            EventManager.AddListener(listener);
        }

        public static void EventStopListening<T>(this EventListener<T> listener)
        {
            EventManager.RemoveListener(listener);
        }
    }

    /// <summary>
    /// Delivers each event to every listener of its type, in the order they started listening.
    /// </summary>
    public static class EventManager
    {
        private static Dictionary<System.Type, List<object>> listeners = new Dictionary<System.Type, List<object>>();

        internal static void AddListener<T>(EventListener<T> listener)
        {
            if (!listeners.ContainsKey(typeof(T)))
            {
                listeners.Add(typeof(T), new List<object>());
            }
            listeners[typeof(T)].Add(listener);
        }

        internal static void RemoveListener<T>(EventListener<T> listener)
        {
            List<object> list;
            if (listeners.TryGetValue(typeof(T), out list))
            {
                list.Remove(listener);
            }
        }

        public static void TriggerEvent<T>(T e)
        {
            List<object> list;
            if (listeners.TryGetValue(typeof(T), out list))
            {
                foreach (EventListener<T> listener in list.ToList())
                {
                    listener.OnEvent(e);
                }
            }
        }
    }
}
