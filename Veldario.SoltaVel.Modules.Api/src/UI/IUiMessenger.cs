/*
 * Contract with one generic Send method that accepts a message of any type.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface IUiMessenger
	{
		void Send<TMessage>(TMessage message);
	}
}
