/*
 * Registers the merge types with Autofac. The property and field resolvers are created fresh for
 * each dependency, while the options object is shared. Two factories turn a PropertyInfo or
 * FieldInfo into a member resolver closed over that member's type. Each closed IConflictResolver
 * is served by a DefaultConflictResolver of that type.
 */
using System;
using System.Reflection;
using Autofac;
using Autofac.Core;

namespace Veldario.SoltaVel.Api.Merge
{
    public class MergeAutofacModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterGeneric(typeof(PropertyConflictResolver<>))
                .AsSelf()
                .InstancePerDependency();

            builder.RegisterGeneric(typeof(FieldConflictResolver<>))
                .AsSelf()
                .InstancePerDependency();

            builder.RegisterType<ConflictResolverOptions>()
                .AsSelf()
                .SingleInstance();

            // For an int property this resolves PropertyConflictResolver<int>, passing the
            // PropertyInfo as a typed parameter. The container supplies the
            // IConflictResolver<int>.
            builder.Register<Func<PropertyInfo, IPropertyConflictResolver>>(c => (PropertyInfo property) =>
            {
                try
                {
                    return (IPropertyConflictResolver) c.Resolve(typeof (PropertyConflictResolver<>).MakeGenericType(property.PropertyType), TypedParameter.From(property));
                }
                catch (DependencyResolutionException)
                {
                    throw;
                }
            });

            builder.Register<Func<FieldInfo, IPropertyConflictResolver>>(c => (FieldInfo field) =>
            {
                return (IPropertyConflictResolver) c.Resolve(typeof (FieldConflictResolver<>).MakeGenericType(field.FieldType), TypedParameter.From(field));
            });

            // One instance per closed type, so every member of the same type shares a resolver.
            builder.RegisterGeneric(typeof(DefaultConflictResolver<>))
                .As(typeof(IConflictResolver<>))
                .SingleInstance();
        }
    }
}
