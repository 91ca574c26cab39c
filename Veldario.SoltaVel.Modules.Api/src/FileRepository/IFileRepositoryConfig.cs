namespace Veldario.SoltaVel.Modules.Api.FileRepository
{
    /// <summary>
    /// Settings of a file store connection; the store hands it in.
    /// </summary>
    public interface IFileRepositoryConfig
    {
    }
}
