// Stand-in for the maker's framework scheduler: one-shot timers that call an action with its state once,
// at a time, after seconds or after milliseconds; Dispose cancels what is still pending.
using System;
using System.Collections.Generic;
using System.Timers;

namespace B
{
    public class ScheduledActions : IDisposable
    {
        public delegate void ScheduledAction(object state);

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("ScheduledActions");

        private readonly HashSet<Timer> m_timers = new HashSet<Timer>();
        private bool m_disposed;

        /// <summary>Calls the action once after the given milliseconds.</summary>
        public Timer Schedule(int milliseconds, ScheduledAction action, object state)
        {
            return Start(milliseconds, action, state);
        }

        /// <summary>Calls the action once at the given time (at once when it has passed).</summary>
        public Timer Add(DateTime at, ScheduledAction action, object state)
        {
            return Start((at - DateTime.Now).TotalMilliseconds, action, state);
        }

        /// <summary>Calls the action once after the given seconds.</summary>
        public Timer AddInSeconds(int seconds, ScheduledAction action, object state)
        {
            return Start(seconds * 1000.0, action, state);
        }

        public void Remove(Timer timer)
        {
            if (timer == null)
                return;
            timer.Stop();
            lock (m_timers)
                m_timers.Remove(timer);
            timer.Dispose();
        }

        public void Dispose()
        {
            lock (m_timers)
            {
                m_disposed = true;
                foreach (Timer timer in m_timers)
                {
                    timer.Stop();
                    timer.Dispose();
                }
                m_timers.Clear();
            }
        }

        private Timer Start(double milliseconds, ScheduledAction action, object state)
        {
            Timer timer = new Timer(Math.Min(Math.Max(1, milliseconds), int.MaxValue));
            timer.AutoReset = false;
            timer.Elapsed += (sender, e) =>
            {
                lock (m_timers)
                {
                    if (!m_timers.Remove(timer))
                        return;
                }
                try
                {
                    action(state);
                }
                catch (Exception exc)
                {
                    Log.Error("Scheduled action failed: " + exc.Message, exc);
                }
            };
            lock (m_timers)
            {
                if (m_disposed)
                    return timer;
                m_timers.Add(timer);
                timer.Start();
            }
            return timer;
        }
    }
}
