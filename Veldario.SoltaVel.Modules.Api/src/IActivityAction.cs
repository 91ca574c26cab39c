/*
 * A unit of work that carries a log repository record alongside its DoWork call.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IActivityAction
    {
        LogRepositoryRecord LogRecord { get; }

        void DoWork();
    }
    
}
