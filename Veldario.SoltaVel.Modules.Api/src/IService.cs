namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A background service started and stopped by ServiceHost.
    /// </summary>
    public interface IService
    {
        void Start();

        void Stop();
    }
}
