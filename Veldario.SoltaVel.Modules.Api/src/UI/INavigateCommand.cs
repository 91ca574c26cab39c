/*
 * Contract with a single Execute method that takes an untyped argument object.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface INavigateCommand
	{
		void Execute(object obj);
	}
}
