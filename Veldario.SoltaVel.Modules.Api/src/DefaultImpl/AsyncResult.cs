/*
 * Implements the IAsyncResult pattern for operations finished by a later call to Complete.
 * Complete marks the result done, signals a wait handle if one was ever requested, and then runs
 * the caller's callback. The handle is made only on first access to AsyncWaitHandle and is set at
 * once if completion already happened, so waiters do not block on a finished operation.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class AsyncResult : IAsyncResult, IDisposable
    {
        private readonly AsyncCallback callback;
        private readonly object state;
        private volatile ManualResetEvent waithandle;
        private volatile Boolean complete;
        private readonly Object guard = new Object();

        public AsyncResult(AsyncCallback callback, Object state)
        {
            this.callback = callback;
            this.state = state;
        }

        public virtual void Complete()
        {
            // A repeat call after completion does nothing.
            if (!complete)
            {
                // The flag is set before the handle is checked, so a handle created concurrently
                // in AsyncWaitHandle sees completion and sets itself.
                complete = true;
                if (waithandle != null)
                {
                    waithandle.Set();
                }
                try
                {
                    if (callback != null)
                    {
                        callback(this);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the callback does not reach the completing thread; it is
                    // written to debug output and breaks into an attached debugger.
                    Debug.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}", ex));
                    if (Debugger.IsAttached) Debugger.Break();
                }
            }
        }

        public Object AsyncState
        {
            get { return state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (waithandle == null)
                {
                    // The volatile field is tested again under the lock, so only one
                    // ManualResetEvent is ever created.
                    lock (guard)
                    {
                        if (waithandle == null)
                        {
                            waithandle = new ManualResetEvent(false);
                            if (complete)
                            {
                                waithandle.Set();
                            }
                        }
                    }
                }
                return waithandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return complete; }
        }

        public void Dispose()
        {
            if (waithandle != null)
            {
                waithandle.Close();
            }
        }
    }
}
