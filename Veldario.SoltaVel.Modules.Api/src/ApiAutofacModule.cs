/*
 * Registers this module's services with Autofac: the local Owned and Index generic wrappers,
 * entity types created fresh on each resolution and never disposed by the container, and shared
 * singletons for the template dictionary description, the dictionary provider and the per-property
 * conflict resolvers.
 */
using System;
using Autofac;
using CommonServiceLocator;
using Veldario.SoltaVel.Api.Merge;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    public class ApiAutofacModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterGeneric(typeof (Owned<>));
            builder.RegisterGeneric(typeof (Index<,>));

            // InstancePerDependency gives each resolution a new File, and ExternallyOwned keeps
            // the container from disposing it, so whoever resolves it is responsible for its
            // lifetime.
            builder.RegisterType<File>()
                .InstancePerDependency()
                .ExternallyOwned();

            builder.RegisterType<FileCommonInfo>()
                .InstancePerDependency()
                .ExternallyOwned();

            builder.RegisterType<Attachment>()
                .InstancePerDependency()
                .ExternallyOwned();

            // One shared instance is exposed under all three service types, so resolving any of
            // them yields the same object.
            builder.RegisterType<FileTemplateDictionaryDescription>()
                .As<FileTemplateDictionaryDescription>()
                .As<IDictionaryDescription<FileTemplate>>()
                .As<IDictionaryDescription>()
                .SingleInstance();

            builder.RegisterType<ModulesApiDictionaryProvider>()
                .As<IDictionaryProvider>()
                .SingleInstance();

            builder.RegisterType<PerPropertyConflictResolver<FileCommonInfo>>()
                .As<IConflictResolver<FileCommonInfo>>()
                .SingleInstance();

            builder.RegisterType<PerPropertyConflictResolver<Attachment>>()
                .As<IConflictResolver<Attachment>>()
                .SingleInstance();
        }
    }
}
