// Stand-in for the Unity engine (UnityEngine.Events): actions and events with listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Keeps listeners in a plain list and calls them in order on Invoke; CopyEvent gives each copy
    /// its own list of the same listeners.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Lets Instantiate give a copied event its own listener list.
    internal interface IEventCopy
    {
        object CopyEvent();
    }

    public class UnityEvent : IEventCopy
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }

        object IEventCopy.CopyEvent()
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = new List<UnityAction>(listeners);
            return copy;
        }
    }

    public class UnityEvent<T0> : IEventCopy
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }

        object IEventCopy.CopyEvent()
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)MemberwiseClone();
            copy.listeners = new List<UnityAction<T0>>(listeners);
            return copy;
        }
    }
}
