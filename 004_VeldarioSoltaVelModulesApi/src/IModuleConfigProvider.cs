namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Settings of a module.
    /// </summary>
    public interface IModuleConfigProvider<T> : IConfigProviderBase<T> where T : class
    {
    }
}
