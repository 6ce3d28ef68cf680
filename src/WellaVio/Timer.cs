/*
 * Runs callbacks on game time. AddTimer puts a Timer in the Updater singleton's list, and each
 * Update of that singleton ticks every listed timer once. A tick adds the frame's delta, scaled or
 * unscaled, and reports progress. On reaching the duration it calls the completion and then drops
 * the timer or carries the extra time into the next round.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WellaVio
{
    /// <summary>
    /// Counts game time on the Updater manager. OnUpdated gets the progress from 0 to 1, OnCompleted runs at the
    /// end; a looping timer starts again.
    /// </summary>
    public class Timer
    {
        public bool IsPause;

        private float m_Duration;
        private float m_Elapsed;
        private bool m_Loop;
        private bool m_IgnoreTimeScale;
        private Action<float> m_OnUpdated;
        private Action m_OnCompleted;

        public static Timer AddTimer(float seconds, string name = "", bool loop = false, bool ignoreTimeScale = false)
        {
            var timer = new Timer()
            {
                m_Duration = seconds,
                m_Loop = loop,
                m_IgnoreTimeScale = ignoreTimeScale
            };
            MonoSingleton<Updater>.Instance.m_Timers.Add(timer);
            return timer;
        }

        public Timer OnUpdated(Action<float> action)
        {
            m_OnUpdated = action;
            return this;
        }

        public Timer OnCompleted(Action action)
        {
            m_OnCompleted = action;
            return this;
        }

        /// <summary>
        /// The completion runs only when asked for.
        /// </summary>
        public void Stop(bool complete = false)
        {
            MonoSingleton<Updater>.Instance.m_Timers.Remove(this);
            if (complete)
                m_OnCompleted?.Invoke();
        }

        private bool Tick()
        {
            if (IsPause)
                return false;
            m_Elapsed += m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            // A duration of zero or less reports 1 at once; with a duration of 2, 0.5 s elapsed
            // reports 0.25.
            m_OnUpdated?.Invoke(m_Duration > 0 ? Math.Min(1, m_Elapsed / m_Duration) : 1);
            if (m_Elapsed < m_Duration)
                return false;
            m_OnCompleted?.Invoke();
            if (!m_Loop)
                return true;
            // The overflow is kept: a duration of 1 with 1.2 elapsed starts the next round at 0.2,
            // so a loop does not drift.
            m_Elapsed -= m_Duration;
            return false;
        }

        public class Updater : MonoSingleton<Updater>
        {
            internal List<Timer> m_Timers = new List<Timer>();

            void Update()
            {
                foreach (var timer in m_Timers.ToArray())
                {
                    // The loop runs over a copy and re-checks membership, so a timer stopped by
                    // another timer's callback in the same frame is not ticked.
                    if (m_Timers.Contains(timer) && timer.Tick())
                        m_Timers.Remove(timer);
                }
            }
        }
    }
}
