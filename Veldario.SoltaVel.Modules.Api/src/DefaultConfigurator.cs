/*
 * Changes one setting of a module configuration at run time: the key is turned into a
 * configuration type, the container is asked for the IModuleConfigProvider<> closed over that
 * type, the provider's Config instance is read, and the property named by settingPath is set on
 * it. Each lookup that finds nothing logs a warning and returns without throwing, so a bad key or
 * name leaves the configuration unchanged.
 */
using System;
using System.ComponentModel;
using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Modules.Api;
using Autofac;
using NLog;

namespace Veldario.SoltaVel.Modules.Api
{
    internal class DefaultConfigurator : IConfigurator
    {
        private readonly IComponentContext context;
        private readonly IAttributeResolver attributeResolver;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DefaultConfigurator(IComponentContext context, IAttributeResolver attributeResolver)
        {
            this.context = context;
            this.attributeResolver = attributeResolver;
        }

        public void SetOption(string configurationTypeKey, string settingPath, object value)
        {
            Type type = attributeResolver.GetAttributeType(configurationTypeKey);
            if (type == null)
            {
                Logger.Warn("Can't get configuration type for key '{0}'",
                    configurationTypeKey);
                return;
            }

            Type openProviderType = typeof (IModuleConfigProvider<>);

            Type providerType = openProviderType.MakeGenericType(type);
            // ResolveOptional yields null rather than throwing when no provider for this type is
            // registered.
            object provider = context.ResolveOptional(providerType);
            if (provider == null)
            {
                Logger.Warn("Can't resolver IModuleConfigProvider<> for type {0}", type);
                return;
            }

            // Properties are read from the closed interface type, so Config has to be declared on
            // IModuleConfigProvider<> itself.
            PropertyDescriptorCollection providerProperties = TypeDescriptor.GetProperties(providerType);

            PropertyDescriptor providerConfigProperty = providerProperties.Find("Config", true);
            if (providerConfigProperty == null)
            {
                Logger.Warn("Can't get 'Config' property from config provider of type {0}.", providerType);
                return;
            }

            object configuration = providerConfigProperty.GetValue(provider);
            if (configuration == null)
            {
                Logger.Warn("Config instance from provider is null");
                return;
            }


            PropertyDescriptorCollection configurationProperties = TypeDescriptor.GetProperties(type);
            // Only direct properties of the configuration type are searched, ignoring case, so
            // "timeout" matches Timeout but a dotted path to a nested property is not found.
            PropertyDescriptor configurationProperty = configurationProperties.Find(settingPath, true);
            if (configurationProperty == null)
            {
                Logger.Warn("Path {0} not found in type {1}", settingPath, type);
                return;
            }
            // The value is stored on the provider's in-memory instance; nothing here saves it to
            // disk.
            configurationProperty.SetValue(configuration, value);
        }
    }
}
