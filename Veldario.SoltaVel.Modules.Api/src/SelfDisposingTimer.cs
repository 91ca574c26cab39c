using System;
using System.Timers;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Таймер, который само-убиваецца при настройке Enabled=false
    /// </summary>
    public class SelfDisposingTimer : IDisposable
    {
        /// <summary>
        /// Guards creating and disposing the inner timer, so concurrent Enabled changes do not
        /// create two timers or dispose one twice.
        /// </summary>
        private readonly object gate = new object();
        private Timer timer;
        private int interval = 1000;

        /// <summary>
        /// The finalizer also switches the timer off. Otherwise an undisposed wrapper would leave
        /// the System.Timers.Timer running.
        /// </summary>
        ~SelfDisposingTimer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Фаза
        /// </summary>
        public event ElapsedEventHandler Elapsed = delegate { };

        /// <summary>
        /// Включить/выключить таймер.
        /// 
        /// При включении выполняется создание внутреннего таймера.
        /// При выключении - выполняется его деактивация и освобождение ресурсов.
        /// 
        /// По умолчанию - выключен
        /// </summary>
        public bool Enabled
        {
            // Enabled means the inner timer exists. There is no separate paused state.
            get { return timer != null; }
            set
            {
                if (value)
                    lock (gate)
                    {
                        if (timer == null)
                        {
                            // Interval is read only when the timer is created. Changing it while
                            // enabled has no effect until the timer is disabled and enabled again.
                            timer = new Timer(Interval);
                            timer.Elapsed += OnElapsed;
                            timer.Enabled = true;
                        }
                    }
                else
                    lock (gate)
                    {
                        if (timer != null)
                        {
                            // The handler is detached before disposal, so a tick already queued
                            // does not reach subscribers through this instance.
                            timer.Elapsed -= OnElapsed;
                            timer.Dispose();
                            timer = null;
                        }
                    }
            }
        }

        /// <summary>
        /// Интервал, с которым должна ставать фазировка
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            Enabled = false;
        }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            // Subscribers receive this wrapper as the sender, not the inner timer. Ticks arrive on
            // a thread-pool thread.
            Elapsed(this, e);
        }
    }
}
