using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Veldario.SoltaVel.Modules.Api.Http;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for the HTTP host: serves the module APIs' routes at "/ModulePath/route" and writes the response as
    /// HTTP/1.1 (status line, Content-Type and headers, blank line, contents) to the output stream.
    /// </summary>
    public class InMemoryHttpHost
    {
        private readonly IEnumerable<IHttpApi> apis;

        public InMemoryHttpHost(IEnumerable<IHttpApi> apis)
        {
            this.apis = apis;
        }

        /// <summary>Returns the status written; an unknown verb or path gives 404 with no contents.</summary>
        public HttpStatusCode Handle(string verb, string path, IHttpContext context, Stream output)
        {
            var route = apis.SelectMany(api => api.Routes.Select(r => new { Path = "/" + api.ModulePath + "/" + r.Path.Trim('/'), Route = r }))
                .FirstOrDefault(r => string.Equals(r.Route.Verb, verb, StringComparison.OrdinalIgnoreCase) && string.Equals(r.Path, path, StringComparison.OrdinalIgnoreCase));
            if (route == null)
            {
                Write(output, "HTTP/1.1 404 Not Found\r\n\r\n");
                return HttpStatusCode.NotFound;
            }
            // Routes take no parameters from the path here.
            var response = (IResponse)route.Route.Func(context, null);
            var head = new StringBuilder().AppendFormat("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\n", (int)response.StatusCode, response.StatusCode, response.ContentType);
            foreach (var header in response.Headers)
                head.AppendFormat("{0}: {1}\r\n", header.Key, header.Value);
            Write(output, head.Append("\r\n").ToString());
            response.Contents(output);
            return response.StatusCode;
        }

        private static void Write(Stream output, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }
}
