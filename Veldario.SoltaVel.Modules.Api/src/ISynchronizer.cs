namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Synchronizes data with other users; the caller hands it in.
    /// </summary>
    public interface ISynchronizer
    {
    }
}
