/*
 * Adapts NLog to NHibernate's logger factory: each call wraps, in a new NLogLogger, the NLog
 * logger named by the type's full name or by the key.
 */
using NHibernate;
using NLog;

// ReSharper disable once CheckNamespace
namespace Veldario.SoltaVel.NHibernateOrm
{
    public class NLogFactory : ILoggerFactory
    {
        public NLogFactory()
        {
        }

        public IInternalLogger LoggerFor(System.Type type)
        {
            return new NLogLogger(LogManager.GetLogger(type.FullName));
        }

        public IInternalLogger LoggerFor(string keyName)
        {
            return new NLogLogger(LogManager.GetLogger(keyName));
        }
    }
}
