namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Options of the repository of T.
    /// </summary>
    public interface IRepositoryOptions<T>
    {
    }
}
