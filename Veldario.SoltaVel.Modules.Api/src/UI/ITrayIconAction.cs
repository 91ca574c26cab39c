/*
 * Contract for an action ranked by a numeric priority, with primary and alternative Perform
 * methods that each return a bool.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface ITrayIconAction
	{
		double Priority { get; }
		bool Perform();
		bool AlternativePerform();
	}
}
