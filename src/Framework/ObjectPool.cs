using System;
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// Keeps released objects for reuse. Only construct is required; the other callbacks may be null.
    /// </summary>
    public class ObjectPool
    {
        private Func<object> m_Construct;
        private Action<object> m_Destroy;
        private Action<object> m_Enable;
        private Action<object> m_Disable;
        private Stack<object> m_Kept = new Stack<object>();

        public ObjectPool(Func<object> construct, Action<object> destroy, Action<object> enable, Action<object> disable)
        {
            m_Construct = construct;
            m_Destroy = destroy;
            m_Enable = enable;
            m_Disable = disable;
        }

        /// <summary>
        /// Hands back a kept object, or a new one when none is kept, after calling enable on it.
        /// </summary>
        public object Get()
        {
            object obj = m_Kept.Count > 0 ? m_Kept.Pop() : m_Construct();
            if (m_Enable != null)
            {
                m_Enable(obj);
            }
            return obj;
        }

        /// <summary>
        /// Calls disable and keeps obj for the next Get; an object already kept is kept only once.
        /// </summary>
        public void Remove(object obj)
        {
            if (m_Kept.Contains(obj))
            {
                return;
            }
            if (m_Disable != null)
            {
                m_Disable(obj);
            }
            m_Kept.Push(obj);
        }

        /// <summary>
        /// Destroys every kept object.
        /// </summary>
        public void Clear()
        {
            while (m_Kept.Count > 0)
            {
                object obj = m_Kept.Pop();
                if (m_Destroy != null)
                {
                    m_Destroy(obj);
                }
            }
        }
    }
}
