namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Options of a module.
    /// </summary>
    public interface IModuleOptions
    {
    }
}
