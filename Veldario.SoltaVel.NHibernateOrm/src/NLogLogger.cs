/*
 * Adapts NHibernate's IInternalLogger to one NLog Logger: each Is*Enabled check reads the matching
 * NLog flag, and each write goes to the NLog method of the same level. Object messages become
 * strings through Convert.ToString, and exceptions are passed first, as the NLog overloads take
 * them. The format methods hand the format and its args to NLog, which does the formatting.
 */
using System;
using NHibernate;
using NLog;

// ReSharper disable once CheckNamespace
namespace Veldario.SoltaVel.NHibernateOrm
{
    /// <summary>
    /// NHibernate's logger written to an NLog logger; NLogFactory creates one per logger name.
    /// </summary>
    public class NLogLogger : IInternalLogger
    {
        /// <summary>
        /// Every call goes to this one logger, set once by the constructor.
        /// </summary>
        private readonly Logger logger;

        public NLogLogger(Logger logger)
        {
            this.logger = logger;
        }

        public bool IsErrorEnabled => logger.IsErrorEnabled;
        public bool IsFatalEnabled => logger.IsFatalEnabled;
        public bool IsDebugEnabled => logger.IsDebugEnabled;
        public bool IsInfoEnabled => logger.IsInfoEnabled;
        public bool IsWarnEnabled => logger.IsWarnEnabled;

        /// <summary>
        /// Convert.ToString turns a null message into an empty string, so NLog always receives a
        /// string.
        /// </summary>
        public void Error(object message) => logger.Error(Convert.ToString(message));
        public void Error(object message, Exception exception) => logger.Error(exception, Convert.ToString(message));
        /// <summary>
        /// The args go to NLog unformatted, and NLog builds the text only when the Error level is
        /// enabled.
        /// </summary>
        public void ErrorFormat(string format, params object[] args) => logger.Error(format, args);

        public void Fatal(object message) => logger.Fatal(Convert.ToString(message));
        public void Fatal(object message, Exception exception) => logger.Fatal(exception, Convert.ToString(message));

        public void Debug(object message) => logger.Debug(Convert.ToString(message));
        public void Debug(object message, Exception exception) => logger.Debug(exception, Convert.ToString(message));
        public void DebugFormat(string format, params object[] args) => logger.Debug(format, args);

        public void Info(object message) => logger.Info(Convert.ToString(message));
        public void Info(object message, Exception exception) => logger.Info(exception, Convert.ToString(message));
        public void InfoFormat(string format, params object[] args) => logger.Info(format, args);

        public void Warn(object message) => logger.Warn(Convert.ToString(message));
        public void Warn(object message, Exception exception) => logger.Warn(exception, Convert.ToString(message));
        public void WarnFormat(string format, params object[] args) => logger.Warn(format, args);
    }
}
