namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A search index of entities.
    /// </summary>
    public interface IIndex<TEntity>
    {
    }
}
