/*
 * Empty options class with only a public parameterless constructor and no settings.
 */
namespace Veldario.SoltaVel.Modules.Api
{
	public class ApiOptions
	{
		public ApiOptions() { }
	}
}
