using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// A module API served over HTTP: the HTTP host serves its routes under its module path.
    /// </summary>
    public interface IHttpApi
    {
        string ModulePath { get; }

        string Name { get; }

        IEnumerable<HttpApiRoute> Routes { get; }
    }
}
