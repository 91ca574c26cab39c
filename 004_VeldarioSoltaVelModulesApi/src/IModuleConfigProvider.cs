namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Settings of a module.
    /// </summary>
    public interface IModuleConfigProvider<T> : IConfigProviderBase<T> where T : class
    {
        // Declared here too: DefaultConfigurator finds "Config" through TypeDescriptor on this interface,
        // which does not list the members of the interfaces it extends.
        new T Config { get; set; }
    }
}
