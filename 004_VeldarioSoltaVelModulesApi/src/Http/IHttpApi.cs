namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// A module API served over HTTP.
    /// </summary>
    public interface IHttpApi
    {
    }
}
