/*
 * Gives a yes-or-no choice for storing a value in the index.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
	public enum IndexStore
	{
		YES, NO
	}
}
