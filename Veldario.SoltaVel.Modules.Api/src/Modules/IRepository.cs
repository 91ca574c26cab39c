namespace Veldario.SoltaVel.Modules.Api.Modules
{
    /// <summary>
    /// Database repository of T; the caller hands it in.
    /// </summary>
    public interface IRepository<T>
    {
        T Read(string recId);

        void Create(string recId, T value);

        void Update(string recId, T value);
    }
}
