/*
 * Supplies the home folder path and the plugins data folder path.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IHomeFolderProvider
    {
        string HomeFolder { get; }
        string PluginsDataFolder { get; }
    }
}
