/*
 * Saves a Note row through NHibernate over PostgreSQL and reads it back in a second session. The
 * Autofac container combines NHibernateModule with a connection provider and a configuration
 * provider to supply the ISessionFactory. NHibernate's own log lines go to an NLog memory target,
 * and their count is printed after the container is disposed. Without the connection string
 * variable, the scenario prints why and returns before anything is configured.
 */
using System;
using System.Linq;
using Autofac;
using NHibernate;
using NLog;
using NLog.Config;
using NLog.Targets;
using Veldario.Example.Host;
using Veldario.SoltaVel.NHibernateOrm;

namespace Veldario.Example
{
    /// <summary>005: the session factory from NHibernateModule over PostgreSQL; a row saved and read back; NHibernate's log in NLog.</summary>
    public static class NHibernateScenario
    {
        public static void Run()
        {
            // A null or empty environment variable skips the scenario instead of failing on a
            // missing database.
            var connectionString = System.Environment.GetEnvironmentVariable(PostgreSqlConnectionProvider.Variable);
            if (string.IsNullOrEmpty(connectionString))
            {
                Console.WriteLine("005 skipped: " + PostgreSqlConnectionProvider.Variable + " (PostgreSQL connection string) is not set");
                return;
            }
            var log = new MemoryTarget { Layout = "${logger}: ${message}" };
            // Any existing NLog configuration is extended, and the rule captures only loggers
            // named NHibernate.* at Info to Fatal.
            var nlog = LogManager.Configuration ?? new LoggingConfiguration();
            nlog.AddRule(LogLevel.Info, LogLevel.Fatal, log, "NHibernate.*");
            LogManager.Configuration = nlog;

            var builder = new ContainerBuilder();
            builder.RegisterModule<NHibernateModule>();
            // The connection provider and the Note mapping configuration are registered for
            // NHibernateModule to build the session factory from.
            builder.RegisterInstance(new PostgreSqlConnectionProvider(connectionString)).As<INHibernateConnectionProvider>();
            builder.RegisterType<NoteConfigurationProvider>().As<INHibernateConfigurationProvider>();
            using (var container = builder.Build())
            {
                var factory = container.Resolve<ISessionFactory>();
                object id;
                using (var session = factory.OpenSession())
                using (var tx = session.BeginTransaction())
                {
                    // Save returns the generated identifier, and the row is written only when the
                    // transaction commits.
                    id = session.Save(new Note { Text = "saved at " + DateTime.Now.ToString("s") });
                    tx.Commit();
                }
                // A fresh session is used, so the Note is loaded from the database rather than
                // taken from the first session's cache.
                using (var session = factory.OpenSession())
                    Console.WriteLine("005 read back: " + id + " \"" + session.Get<Note>(id).Text + "\"");
            }
            // If no captured line mentions SessionFactory, nothing is printed after "e.g.".
            Console.WriteLine("005 NHibernate log lines in NLog: " + log.Logs.Count + ", e.g. " + log.Logs.FirstOrDefault(l => l.Contains("SessionFactory")));
        }
    }
}
