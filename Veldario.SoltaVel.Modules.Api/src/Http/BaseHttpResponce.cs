/*
 * Base for HTTP responses. Defaults are content type "text/html", status 200 OK and an empty
 * header dictionary that belongs to the instance; callers add headers through Headers. Subclasses
 * only write the body in Contents.
 */
using System.Net;
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.UI;
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    public abstract class BaseHttpResponce: IResponse
    {
        private readonly IDictionary<string, string> headers = new Dictionary<string, string>();
        private string contentType = "text/html";
        private HttpStatusCode statusCode = HttpStatusCode.OK;
        
        protected BaseHttpResponce()
        {
        }

        protected BaseHttpResponce(string contentType)
        {
            this.contentType = contentType;
        }
            
        public virtual string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public IDictionary<string, string> Headers
        {
            get { return headers; }
        }

        public HttpStatusCode StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }

        public abstract void Contents(Stream stream);
    }
}
