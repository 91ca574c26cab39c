namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A web client that can be used from several threads.
    /// </summary>
    public interface IThreadSafeWebClient
    {
    }
}
