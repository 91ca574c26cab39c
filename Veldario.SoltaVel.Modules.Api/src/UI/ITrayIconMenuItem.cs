/*
 * Contract for a menu item that has a title and a Perform method taking no arguments.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface ITrayIconMenuItem
	{
		string Title { get; }
		void Perform();
	}
}
