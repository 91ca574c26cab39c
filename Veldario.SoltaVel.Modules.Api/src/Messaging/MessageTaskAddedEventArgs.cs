using System;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
	/// <summary> Информация о событии "Вновь добавлено задание на обработку сообщения" </summary>
	public class MessageTaskAddedEventArgs : EventArgs
	{
		private readonly Guid _messageTaskId;

		/// <summary>
		/// Carries only the id of the newly added task.
		/// </summary>
		public MessageTaskAddedEventArgs(Guid messageTaskId)
		{
			this._messageTaskId = messageTaskId;
		}

		public Guid MessageTaskId
		{
			get
			{
				return this._messageTaskId;
			}
		}
	}
}
