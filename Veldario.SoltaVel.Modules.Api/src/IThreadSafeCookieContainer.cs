using System.Net;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Cookies shared by the web clients.
    /// </summary>
    public interface IThreadSafeCookieContainer
    {
        CookieContainer CookieContainer { get; }
    }
}
