/*
 * Tests that the NHibernate module, wired into an Autofac container with a PostgreSQL connection
 * provider and a note mapping provider, builds a session factory that stores and reads back an
 * entity and routes NHibernate's logging into NLog. A second test checks that an unreachable
 * database surfaces as a resolution error. Both tests read the connection string from the
 * environment and return early, passing with a note in the test output, when it is absent.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Autofac;
using Autofac.Core;
using NHibernate;
using NLog;
using NLog.Config;
using NLog.Targets;
using Npgsql;
using Veldario.Example.Host;
using Veldario.SoltaVel.NHibernateOrm;
using Xunit;
using Xunit.Abstractions;

namespace Veldario.Tests.NHibernateOrm
{
    /// <summary>Needs PostgreSQL: .ci/run sets VELDARIO_PG; without it these tests return early, saying so.</summary>
    public class NHibernateModuleTests
    {
        private readonly ITestOutputHelper output;
        /// <summary>
        /// Read once per test instance from the variable named by
        /// PostgreSqlConnectionProvider.Variable; it is null when that variable is unset.
        /// </summary>
        private readonly string connectionString = Environment.GetEnvironmentVariable(PostgreSqlConnectionProvider.Variable);

        public NHibernateModuleTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        /// <summary>
        /// Returns true for a null or empty connection string and writes why to the test output, so
        /// the calling test stops before touching the database.
        /// </summary>
        private bool NoDatabase()
        {
            if (!string.IsNullOrEmpty(connectionString))
                return false;
            output.WriteLine("Not run: " + PostgreSqlConnectionProvider.Variable + " (PostgreSQL connection string) is not set.");
            return true;
        }

        /// <summary>
        /// The caller owns the returned container and disposes it, which also ends whatever the
        /// container built.
        /// </summary>
        private static IContainer Build(string connection)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<NHibernateModule>();
            builder.RegisterInstance(new PostgreSqlConnectionProvider(connection)).As<INHibernateConnectionProvider>();
            builder.RegisterType<NoteConfigurationProvider>().As<INHibernateConfigurationProvider>();
            return builder.Build();
        }

        [Fact]
        public void SessionFactorySavesAndReadsBackAndNHibernateLogsToNLog()
        {
            if (NoDatabase())
                return;
            // The layout keeps the logger name before the bar, so the assertions can match entries
            // such as "NHibernate.SQL|INSERT ...".
            var log = new MemoryTarget { Layout = "${logger}|${message}" };
            // Adds to the existing NLog configuration if there is one, so other logging rules stay
            // in place.
            var nlog = LogManager.Configuration ?? new LoggingConfiguration();
            nlog.AddRule(LogLevel.Debug, LogLevel.Fatal, log, "NHibernate.*");
            // Assigning the configuration back is what makes NLog apply the new rule.
            LogManager.Configuration = nlog;

            using (var container = Build(connectionString))
            {
                var factory = container.Resolve<ISessionFactory>();
                // A GUID makes the text unique, so the read-back matches this run's row even if
                // the table already holds older notes.
                var text = "note " + Guid.NewGuid();
                object id;
                using (var session = factory.OpenSession())
                using (var tx = session.BeginTransaction())
                {
                    id = session.Save(new Note { Text = text });
                    tx.Commit();
                }
                // A fresh session makes Get load the row from the database rather than from the
                // first session's cache.
                using (var session = factory.OpenSession())
                    Assert.Equal(text, session.Get<Note>(id).Text);
            }
            // Checked after the container is disposed; the memory target still holds every entry
            // it captured.
            Assert.Contains("NHibernate.Impl.SessionFactoryImpl|building session factory", log.Logs);
            Assert.Contains(log.Logs, l => l.StartsWith("NHibernate.SQL|INSERT INTO veldario_note"));
        }

        [Fact]
        public void DatabaseDownGivesResolutionError()
        {
            if (NoDatabase())
                return;
            // Builds a connection string for the same host but a port that nothing serves.
            var down = new NpgsqlConnectionStringBuilder(connectionString);
            // Port 0 makes the OS assign a free port on the host's first resolved address.
            var listener = new TcpListener(Dns.GetHostAddresses(down.Host)[0], 0);
            listener.Start();
            down.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves that port just freed, so the connection attempts made
            // when the session factory is resolved are expected to be refused.
            listener.Stop();

            using (var container = Build(down.ConnectionString))
            {
                // The module's check transaction is what fails: the mapping provider turns off the other connects.
                var error = Assert.Throws<DependencyResolutionException>(() => container.Resolve<ISessionFactory>());
                Assert.IsType<TransactionException>(error.InnerException);
            }
        }
    }
}
