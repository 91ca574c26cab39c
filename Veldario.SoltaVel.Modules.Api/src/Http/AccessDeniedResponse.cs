/*
 * Response with status 403 Forbidden, an empty body and the base default content type.
 */
namespace Veldario.SoltaVel.Modules.Api.Http {
    using System.IO;
    using System.Net;
    using Veldario.SoltaVel.Modules.Api.UI;

    public class AccessDeniedResponse : BaseHttpResponce, IResponse
    {
        public AccessDeniedResponse()
        {
            StatusCode = HttpStatusCode.Forbidden;
        }

        public override void Contents(Stream stream)
        {
            
        }
    }
}
