using System;
using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// A timer made by TimerSystem.Start. It fires its callback after delay, then every interval
    /// seconds when it has one, until it is stopped or count runs out.
    /// </summary>
    public class TimerObject
    {
        private Action<object> m_Callback;
        private float m_Delay;
        private float m_Interval;
        private int m_Count;
        private int m_Left;
        private float m_Wait;
        private bool m_IsPaused;

        public TimerObject(Action<object> callback, bool startPaused, float delay, float interval, int count)
        {
            m_Callback = callback;
            m_Delay = delay;
            m_Interval = interval;
            m_Count = count;
            m_Wait = delay;
            m_Left = count;
            m_IsPaused = startPaused;
        }

        public bool isRunning { get; private set; }

        /// <summary>
        /// Freezes the timer where it is; Restart starts it again.
        /// </summary>
        public void Pause()
        {
            m_IsPaused = true;
        }

        /// <summary>
        /// Starts again from the delay, also after the timer has fired or been stopped. A negative
        /// value keeps the current delay or interval.
        /// </summary>
        public void Restart(float delay = -1f, float interval = -1f)
        {
            m_Delay = delay < 0 ? m_Delay : delay;
            m_Interval = interval < 0 ? m_Interval : interval;
            m_Wait = m_Delay;
            m_Left = m_Count;
            m_IsPaused = false;
            TimerSystem.Add(this);
        }

        /// <summary>
        /// Ends the timer; with callLast its callback runs one last time first.
        /// </summary>
        public void Stop(bool callLast = false)
        {
            TimerSystem.Remove(this);
            if (callLast)
            {
                m_Callback(this);
            }
        }

        internal void SetRunning(bool running)
        {
            isRunning = running;
        }

        internal void Update(float deltaTime)
        {
            if (m_IsPaused)
            {
                return;
            }
            m_Wait -= deltaTime;
            while (isRunning && !m_IsPaused && m_Wait <= 0f)
            {
                if (m_Interval > 0f && m_Left != 0)
                {
                    m_Wait += m_Interval;
                    m_Left = m_Left > 0 ? m_Left - 1 : m_Left;
                    if (m_Left == 0)
                    {
                        TimerSystem.Remove(this);
                    }
                }
                else
                {
                    TimerSystem.Remove(this);
                }
                m_Callback(this);
            }
        }
    }

    /// <summary>
    /// Runs every timer by one tick a frame.
    /// </summary>
    public static class TimerSystem
    {
        private static List<TimerObject> m_Timers = new List<TimerObject>();

        /// <summary>
        /// Starts a timer: callback after delay seconds; with an interval, again every interval
        /// seconds, count times in all (-1 without end). A timer started paused waits for Restart.
        /// </summary>
        public static TimerObject Start(Action<object> callback, bool startPaused, float delay, float interval = 0f, int count = -1)
        {
            TimerObject timer = new TimerObject(callback, startPaused, delay, interval, count);
            Add(timer);
            return timer;
        }

        /// <summary>
        /// The tick: every running timer advances by deltaTime. Timers started or stopped by a
        /// callback take effect without disturbing the others in this tick.
        /// </summary>
        public static void Update(float deltaTime)
        {
            foreach (TimerObject timer in m_Timers.ToArray())
            {
                if (timer.isRunning)
                {
                    timer.Update(deltaTime);
                }
            }
        }

        internal static void Add(TimerObject timer)
        {
            if (!timer.isRunning)
            {
                timer.SetRunning(true);
                m_Timers.Add(timer);
            }
        }

        internal static void Remove(TimerObject timer)
        {
            if (timer.isRunning)
            {
                timer.SetRunning(false);
                m_Timers.Remove(timer);
            }
        }
    }
}
