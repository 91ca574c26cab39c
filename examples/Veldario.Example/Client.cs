using System;
using System.Collections.Generic;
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
    /// (Host/) and the defaults; while started, the single-instance lock is held and the services run.
    /// </summary>
    public sealed class Client : IDisposable
    {
        private readonly Pid pid;
        private readonly ServiceHost serviceHost;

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
        }

        public IContainer Container { get; }

        /// <summary>Builds the container, takes the Pid lock and starts the services.</summary>
        public static Client Start(UserInfo user) => new Client(BuildContainer(user));

        /// <summary>
        /// The project's modules and the caller's services first; then DefaultAutofacModule adds the defaults for
        /// the services still missing, and the container itself is registered for the folders that resolve from it.
        /// The service locator (read by AttachmentJsonConverter) is set over the container.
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
            serviceHost.Close();
            pid.Dispose();
            Container.Dispose();
        }
    }
}
