namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Synchronizes data of T with other users; the caller hands it in.
    /// </summary>
    public interface ISynchronizer<T> : ISynchronizer
    {
    }
}
