/*
 * Builds one NHibernate session factory in Autofac when ISessionFactory is first resolved. Load
 * creates the Configuration and registers SessionFactory, which applies the first connection
 * provider and then every configuration provider. It then builds the factory and commits one empty
 * transaction. Each provider runs with the process current directory set to its own assembly's
 * folder, and DirectoryScope restores the directory afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autofac;
using NHibernate;
using NHibernate.Cfg;

// ReSharper disable once CheckNamespace
namespace Veldario.SoltaVel.NHibernateOrm
{
    /// <summary>
    /// Загрузчик NHibernate.
    /// </summary> 
    // ReSharper disable once UnusedMember.Global
    public class NHibernateModule : Autofac.Module
    {
        /// <summary>
        /// Created in Load, filled only when SessionFactory runs, and changed by each provider in
        /// turn.
        /// </summary>
        Configuration cfg;
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // Once a factory is built, every later resolve in the container gets that same
            // instance.
            builder.Register(SessionFactory)
                .SingleInstance();

            // NHibernate 5.2 reads no logger from the Configuration: its loggers come from LoggerProvider,
            // set before NHibernate's classes first ask for theirs.
            LoggerProvider.SetLoggersFactory(new NLogFactory());
            cfg = new Configuration();
            cfg.SetProperty("nhibernate-logger", typeof(NLogFactory).FullName + ", " + typeof(NLogFactory).Assembly.GetName().Name);
        }

        /// <summary>
        /// Создаём ISessionFactory.
        /// </summary>
        /// <param name="componentContext">Контекст компоннетов.</param>
        /// <returns>ISessionFactory, если настройки для подключения к БД были определены.</returns>
        private ISessionFactory SessionFactory(IComponentContext componentContext)
        {
            if (Logger.IsDebugEnabled) 
                Logger.Debug("Создаём ISessionFactory");

            // With no connection setup registered no database work is done; Autofac refuses the
            // null returned here, so resolving ISessionFactory throws DependencyResolutionException.
            var providers = componentContext.Resolve<IEnumerable<INHibernateConnectionProvider>>();
            if (!providers.Any())
                return null;
            // Only the first registered connection provider is used, and any others are ignored.
            var  nHibernateConnectionProvider = providers.First();

            // Takes the directory of the assembly's DLL path, so relative paths the provider opens
            // resolve against its own folder.
            var dir = Path.GetDirectoryName(nHibernateConnectionProvider.GetType().Assembly.Location);
            using (new DirectoryScope(dir))
            {
                cfg.DataBaseIntegration(c => nHibernateConnectionProvider.Configure(c));
                
                foreach (var configurationProvider in componentContext.Resolve<IEnumerable<INHibernateConfigurationProvider>>())
                {
                    var configurationDir = Path.GetDirectoryName(configurationProvider.GetType().Assembly.Location);
                    // Nested in the outer scope, so after each provider the directory returns to
                    // the connection provider's folder.
                    using (new DirectoryScope(configurationDir))
                    {
                        configurationProvider.Configure(cfg);
                    }
                }

                var sessionFactory = cfg.BuildSessionFactory();

                if (Logger.IsDebugEnabled) 
                    Logger.Debug("Реализация ISessionFactory создана");
                // Opening a session and committing an empty serializable transaction makes a bad
                // connection fail here, during the resolve, rather than at first use.
                using (var session = sessionFactory.OpenSession())
                {
                    using (var tr = session.BeginTransaction(IsolationLevel.Serializable))
                    {
                        tr.Begin();
                        tr.Commit();
                    }
                    session.Close();
                }
                return sessionFactory;
                
            }
            
            
        }
        
        protected static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        
    }

    /// <summary>
    /// Changes the process-wide current directory until Dispose restores the previous one, and
    /// other threads see the change in the meantime.
    /// </summary>
    internal sealed class DirectoryScope : IDisposable
    {
        private readonly string previousDirectory;

        public DirectoryScope(string pluginFolder)
        {
            previousDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(pluginFolder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
        }
    }
}
