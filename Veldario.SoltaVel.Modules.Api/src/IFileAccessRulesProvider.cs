/*
 * Decides, by file identifier, whether a file can be accepted.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileAccessRulesProvider
    {
        bool CanAccept(string fileId);
    }
}
