/*
 * Receives a file id and revision on update, and exposes a numeric Priority.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileRepositoryFileUpdateSubscriber
    {
        double Priority { get; }
        void OnFileUpdated(string fileId, string revision);
    }
}
