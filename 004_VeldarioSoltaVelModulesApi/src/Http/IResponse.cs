using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// A response of the HTTP module API.
    /// </summary>
    public interface IResponse
    {
        void Contents(Stream stream);
    }
}
