/*
 * A WebClient whose requests use a configurable timeout in milliseconds, which defaults to 10000,
 * or ten seconds.
 */
using System.Net;

namespace Veldario.SoltaVel.Modules.Api
{
    public class CustomWebClient : WebClient
    {
        const int _defaultTimeout = 10000;

        private int _timeout;

        public CustomWebClient(int timeout = _defaultTimeout)
            : base()
        {
            _timeout = timeout;
        }

        protected override WebRequest GetWebRequest(System.Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            // The timeout is applied to every request the client creates.
            request.Timeout = _timeout;
            return request;
        }
    }
}
