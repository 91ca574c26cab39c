/*
 * Pairs an endpoint URI with its optional fastest-handshake delay, as filled by discovery.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
	public class DiscoveredServerUriInfo
	{
		public double? Delay { get; set; }

		public Uri Uri { get; set; }
	}
}
