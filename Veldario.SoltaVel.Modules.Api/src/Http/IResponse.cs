using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// A response of the HTTP module API.
    /// </summary>
    public interface IResponse
    {
        string ContentType { get; }

        IDictionary<string, string> Headers { get; }

        HttpStatusCode StatusCode { get; }

        void Contents(Stream stream);
    }
}
