using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// A module API served over HTTP.
    /// </summary>
    public interface IHttpApi
    {
        string ModulePath { get; }

        string Name { get; }

        IEnumerable<HttpApiRoute> Routes { get; }
    }
}
