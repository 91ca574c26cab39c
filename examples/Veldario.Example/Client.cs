using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CommonServiceLocator;
using Veldario.Example.Host;
using Veldario.SoltaVel.Api.Merge;
using Veldario.SoltaVel.Modules;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Messaging;
using Veldario.SoltaVel.Modules.Api.Modules;
using Veldario.SoltaVel.Modules.Api.ModificationTypes;
using Veldario.SoltaVel.Modules.Api.Search;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.Example
{
    /// <summary>
    /// The desktop client's part for 004: the container built from the project's modules, the caller's services
    /// (Host/) and the defaults; while started, the single-instance lock is held, the services run and each periodic
    /// job (IJob) runs every Period seconds.
    /// </summary>
    public sealed class Client : IDisposable
    {
        private readonly Pid pid;
        private readonly ServiceHost serviceHost;
        private readonly List<Timer> jobTimers = new List<Timer>();
        private readonly Dictionary<IJob, Task> jobRuns = new Dictionary<IJob, Task>();

        private Client(IContainer container)
        {
            Container = container;
            pid = new Pid(container.Resolve<IApplicationRuntimeConfig>());
            if (pid.DuplicateInstances)
            {
                pid.Dispose();
                container.Dispose();
                throw new InvalidOperationException("Другой экземпляр уже запущен");
            }
            serviceHost = new ServiceHost(container.Resolve<IEnumerable<IService>>());
            serviceHost.Start();
            foreach (var job in container.Resolve<IEnumerable<IJob>>())
            {
                var period = TimeSpan.FromSeconds(job.Period);
                jobTimers.Add(new Timer(_ => { lock (jobRuns) jobRuns[job] = job.StartNewTask(); }, null, period, period));
            }
        }

        public IContainer Container { get; }

        /// <summary>Builds the container, takes the Pid lock, starts the services and the periodic jobs.</summary>
        public static Client Start(UserInfo user) => new Client(BuildContainer(user));

        /// <summary>
        /// The project's modules and the caller's services first; then DefaultAutofacModule adds the defaults for
        /// the services still missing, and the container itself is registered for the folders that resolve from it.
        /// The service locator (read by AttachmentJsonConverter) is set over the container. Module settings are kept in
        /// the user's folder for the program, encrypted by the caller's cryptography with a key of the user's.
        /// </summary>
        public static IContainer BuildContainer(UserInfo user, Action<ContainerBuilder> register = null)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<MergeAutofacModule>();
            builder.RegisterModule<ApiAutofacModule>();
            builder.RegisterModule<DefaultAutofacModule>();
            builder.RegisterModule<DefaultFoldersAutofacModule>();
            builder.RegisterModule<KnownModificationTypesModule>();
            builder.RegisterModule<UserInfoRepositoryModule>();

            builder.RegisterInstance(new DefaultCurrentUserProvider { DefaultCurrentUser = user }).As<ICurrentUserProvider>();
            builder.Register(c => ApplicationRuntimeConfig.FromApplicationRuntime()).As<IApplicationRuntimeConfig>().SingleInstance();
            builder.RegisterInstance(new HostApplication(Guid.NewGuid().ToString("N"))).As<IApplication>();
            builder.RegisterType<InMemoryFileRepository>().As<IFileRepository>().SingleInstance();
            builder.RegisterType<InMemorySignCryptography>().As<ISignCryptography>().SingleInstance();
            builder.RegisterType<InMemoryOneTimeJobRepository>().As<IOneTimeJobRepository>().AsSelf().SingleInstance();
            builder.RegisterGeneric(typeof(InMemoryRepository<>)).As(typeof(IRepository<>)).As(typeof(IRepositoryCache<>)).SingleInstance();
            builder.RegisterGeneric(typeof(InMemorySearchIndex<,>)).As(typeof(IIndexDocument<,>)).SingleInstance();
            builder.RegisterGeneric(typeof(InMemorySearchProvider<,,>)).As(typeof(ISearchProvider<,,>)).SingleInstance();
            builder.RegisterType<HostAvatarProvider>().As<IAvatarProvider>().SingleInstance();
            builder.RegisterType<HostUiMessenger>().As<IUiMessenger>().AsSelf().SingleInstance();
            builder.RegisterGeneric(typeof(HostSynchronizer<>)).As(typeof(ISynchronizer<>)).As(typeof(IRepoSync<>));
            builder.RegisterGeneric(typeof(HostDictionaryResponse<>)).As(typeof(IDictionaryResponse<>));
            builder.RegisterType<InMemoryMessagingService>().As<IMessagingService>().AsSelf().SingleInstance();
            builder.RegisterType<InMemoryHandshakeProtocol>().As<IHandshakeProtocol>().AsSelf().SingleInstance();
            builder.Register(c => new DefaultHomeFolderProvider(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Veldario", user.RecId)))
                .As<IHomeFolderProvider>().SingleInstance();
            builder.RegisterGeneric(typeof(DefaultModuleConfigProvider<>)).As(typeof(IModuleConfigProvider<>)).SingleInstance();
            builder.Register(c => new InMemoryCryptography(SHA256.Create().ComputeHash(user.CertificateRawData))).As<ICryptography>().SingleInstance();
            register?.Invoke(builder);
            var container = builder.Build();

            var defaults = new ContainerBuilder();
            DefaultAutofacModule.BuildDefaultsConfiguration(container, defaults);
            defaults.RegisterInstance(container).As<IContainer>().ExternallyOwned();
            defaults.Update(container);
            var locator = new AutofacServiceLocator(container);
            ServiceLocator.SetLocatorProvider(() => locator);
            return container;
        }

        public void Dispose()
        {
            jobTimers.ForEach(timer => timer.Dispose());
            lock (jobRuns)
                foreach (var run in jobRuns) run.Key.Cancel(run.Value);
            serviceHost.Close();
            pid.Dispose();
            Container.Dispose();
        }
    }
}
