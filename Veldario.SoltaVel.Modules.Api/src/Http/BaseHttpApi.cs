/*
 * Base HTTP API module with a path and name, no routes by default; subclasses override Routes to
 * expose endpoints.
 */
namespace Veldario.SoltaVel.Modules.Api.Http
{
    using System;
    using System.Collections.Generic;

    public class BaseHttpApi : IHttpApi
    {
        public BaseHttpApi()
        {
            ModulePath = GetType().FullName;
        }

        public BaseHttpApi(string path)
        {
            // Leading and trailing slashes are trimmed, so "/files/" becomes "files".
            ModulePath = path.Trim('/');
        }
        #region Implementation of IHttpApi

        public string ModulePath { get; set; }

        public string Name { get; set; }

        public virtual IEnumerable<HttpApiRoute> Routes
        {
            get
            {
                yield break;
            }
        }

        #endregion
    }
}
