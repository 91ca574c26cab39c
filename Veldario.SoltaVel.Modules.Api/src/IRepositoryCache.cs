namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Cached repository of T; the caller hands it in.
    /// </summary>
    public interface IRepositoryCache<T>
    {
        T Read(string recId);

        bool Contains(string recId);

        void Create(string recId, T value);
    }
}
