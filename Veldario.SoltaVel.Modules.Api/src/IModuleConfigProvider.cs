namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Settings of a module.
    /// </summary>
    public interface IModuleConfigProvider<T> : IConfigProviderBase<T> where T : class
    {
        /// <summary>
        /// Declared here again: DefaultConfigurator finds it through TypeDescriptor on this interface, which does not
        /// see the members of inherited interfaces.
        /// </summary>
        new T Config { get; set; }
    }
}
