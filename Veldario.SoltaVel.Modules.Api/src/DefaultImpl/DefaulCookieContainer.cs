/*
 * Holds one CookieContainer, created empty with the instance, that callers may read or replace
 * through the CookieContainer property.
 */
using System.Net;
using Veldario.SoltaVel.Modules.Api.Http;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaulCookieContainer : IThreadSafeCookieContainer
    {
        public CookieContainer CookieContainer
        {
            get { return cookieContainer; }
            set { cookieContainer = value; }
        }

        private CookieContainer cookieContainer = new CookieContainer();
    }
}
