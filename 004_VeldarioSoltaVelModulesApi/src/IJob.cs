namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A periodic job.
    /// </summary>
    public interface IJob
    {
    }
}
