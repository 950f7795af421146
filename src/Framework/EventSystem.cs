using System;
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// Game events by id: every listener registered for an id hears its broadcasts.
    /// </summary>
    public static class EventSystem
    {
        private static Dictionary<int, List<Action<object>>> m_Listeners = new Dictionary<int, List<Action<object>>>();

        public static void Register(int id, Action<object> listener)
        {
            if (!m_Listeners.ContainsKey(id))
            {
                m_Listeners.Add(id, new List<Action<object>>());
            }
            m_Listeners[id].Add(listener);
        }

        public static void Broadcast(int id, object msg)
        {
            if (!m_Listeners.ContainsKey(id))
            {
                return;
            }
            // A listener may register another while the event runs; the copy keeps the loop safe.
            foreach (Action<object> listener in m_Listeners[id].ToArray())
            {
                listener(msg);
            }
        }
    }
}
