/*
 * Reads and stores an integer view count for each file id.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileViewsCounter
    {
        int Get(string fileId);
        void Set(string fileId, int counter);
    }
}
