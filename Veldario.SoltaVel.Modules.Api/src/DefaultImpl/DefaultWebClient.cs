/*
 * Implements IThreadSafeWebClient and adds no members of its own.
 */
using Veldario.SoltaVel.Modules.Api.Http;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class DefaultWebClient : IThreadSafeWebClient
	{
	}
}
