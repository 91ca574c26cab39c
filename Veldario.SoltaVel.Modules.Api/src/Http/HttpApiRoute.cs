/*
 * Immutable route entry binding an HTTP verb and path to a handler that receives the request
 * context and an object and returns an object.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Http
{
	public struct HttpApiRoute
	{
		private readonly Func<IHttpContext, object, object> func;
		private readonly string path;
		private readonly string verb;

		public HttpApiRoute(string verb, string path, Func<IHttpContext, object, object> func)
		{
			this.verb = verb;
			this.path = path;
			this.func = func;
		}

		public Func<IHttpContext, object, object> Func
		{
			get { return this.func; }
		}

		public string Path
		{
			get { return this.path; }
		}

		public string Verb
		{
			get { return this.verb; }
		}
	}
}
