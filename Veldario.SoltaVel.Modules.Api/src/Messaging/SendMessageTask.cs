/*
 * An outgoing message task addressed by DestinationId. Destination looks up the user info from a
 * repository cache on its first read and then keeps it.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
	/// <summary> Сообщение, предназначенное для отправки </summary>
	public class SendMessageTask : MessageTaskBase
	{
		private readonly Lazy<IRepositoryCache<UserInfo>> _userInfoRepository;
		private UserInfo _destination;

		private string _destinationId;
		private SendResult _sendResult;

		/// <summary> Получатель сообщения (для ленивой инициализации). Только чтение запросом по Id. </summary>
		public virtual UserInfo Destination
		{
			get
			{
				// Stays null when the id is null, when no repository was given, or when Read
				// returns null, and each later read tries again. Changing DestinationId after a
				// lookup does not clear the cached user.
				if (this._destination == null && this._destinationId != null)
				{
					if (this._userInfoRepository != null)
						this._destination = this._userInfoRepository.Value.Read(this._destinationId);
				}
				return this._destination;
			}
		}

		/// <summary> Для мапинга Destination. </summary>
		public virtual string DestinationId
		{
			get
			{
				return this._destinationId;
			}
			set
			{
				this._destinationId = value;
			}
		}

		/// <summary> Результат отправки </summary>
		public virtual SendResult SendResult
		{
			get
			{
				return this._sendResult;
			}
			set
			{
				this._sendResult = value;
			}
		}

		/// <summary>
		/// A new task gets a fresh Guid, a local start time, the far-future end and an Unset
		/// result; the caller then sets the destination and the message.
		/// </summary>
		public SendMessageTask(Lazy<IRepositoryCache<UserInfo>> userInfoRepository)
		{
			this._userInfoRepository = userInfoRepository;
			this._endDate = FutureEndDate;
			this._startDate = DateTime.Now;
			this._id = Guid.NewGuid();
			this._sendResult = SendResult.Unset;
		}

		/// <summary>
		/// With this constructor the repository stays null, so Destination never loads.
		/// </summary>
		protected SendMessageTask()
		{
		}
	}
}
