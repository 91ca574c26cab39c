/*
 * Starts a set of services and later stops them. The constructor holds each service in two forms:
 * a queue of strong references that Start consumes, and weak references that Close uses, so after
 * Start the host no longer keeps services alive. Close, Dispose and the finalizer all stop the
 * services that are still reachable, logging and swallowing each failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using NLog;

namespace Veldario.SoltaVel.Modules
{
    public class ServiceHost : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private WeakReference[] serviceWeakReferences;
        private Queue<IService> serviceStrongReferences;

        public ServiceHost(IEnumerable<IService> services)
        {

            this.serviceWeakReferences =
                services.Select<IService,WeakReference>(s => this.BuildServiceReference(s)).ToArray();

            // The sequence is enumerated a second time here. It must yield the same instances as
            // the first time, or Close will stop different objects than Start started.
            this.serviceStrongReferences = new Queue<IService>(services);
        }

        private WeakReference BuildServiceReference(IService service)
        {
            return new WeakReference(service);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="ServiceHost"/> is reclaimed by garbage collection.
        /// </summary>
        ~ServiceHost()
        {
            // Services can therefore be stopped on the finalizer thread when Dispose was never
            // called.
            this.Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            this.Close();
        }

        public void Close()
        {
            if (this.serviceWeakReferences != null)
            {
                foreach (var weakReference in this.serviceWeakReferences)
                {
                    // A service collected since it was dequeued is skipped. The null check covers
                    // a Target that becomes null after IsAlive.
                    if (weakReference.IsAlive)
                    {
                        try
                        {
                            var service = ((IService)weakReference.Target);
                            if (service != null)
                                service.Stop();
                        }
                        catch (Exception ex)
                        {
                            if (logger.IsErrorEnabled)
                                logger.ErrorException("Ошибка остановки службы", ex);
                        }
                    }
                }

                // Later Close or Dispose calls find null and do nothing.
                this.serviceWeakReferences = null;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ServiceHost"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            IService service = null;
            try
            {
                logger.Debug("ServiceHost started.");

                if (this.serviceStrongReferences != null)
                {
                    // Dequeuing drops the strong reference before Start runs. A failing service is
                    // logged and the loop goes on to the next one. A second call to Start finds
                    // the queue empty.
                    while (this.serviceStrongReferences.Count > 0)
                    {
                        try
                        {
                            service = this.serviceStrongReferences.Dequeue();
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug(String.Format("Запускаем {0}", service));
                            }
                            service.Start();
                            logger.Debug(String.Format("{0} запущен", service));
                        }
                        catch (Exception ex)
                        {

                            if (logger.IsErrorEnabled)
                            {
                                logger.ErrorException(String.Format("Ошибка запуска {0}", service), ex);
                            }
                        }
                    }
                }

                logger.Debug("ServiceHost finished.");

            }
            catch (Exception ex)
            {
                // Only errors outside the per-service handler reach this point. They are logged at
                // debug level and rethrown.
                logger.DebugException("Error happened while starting ServiceHost", ex);
                throw;

            }

        }
    }
}
