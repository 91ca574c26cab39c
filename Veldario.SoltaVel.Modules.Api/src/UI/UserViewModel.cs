/*
 * Wraps a UserInfo for display and returns empty strings for its fields when no user is set. The
 * avatar is fetched in the background on the first read. Until the fetch succeeds, reads return
 * the provider's default, and an Avatar notification follows once the fetched value is stored.
 * GetUserInfo returns the wrapped user, or a new one from the factory if none is set.
 */
using System;
using System.Threading.Tasks;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.UI
{
	public class UserViewModel : ViewModelBase
	{
		private readonly Func<UserInfo> userInfoFactory;
		private readonly UserInfo userInfo;
		private Uri avatar;
		private IAvatarProvider avatarProvider;
		private IViewModelCommand command;

		public UserViewModel(UserInfo userInfo, IAvatarProvider avatarProvider, Func<UserInfo> userInfoFactory)
		{
			this.avatarProvider = avatarProvider;
			this.userInfoFactory = userInfoFactory;
			this.userInfo = userInfo;
		}

		public Uri Avatar
		{
			get
			{
				if (avatar == null)
				{
					// If the provider reports a fetch already in progress, no new fetch starts;
					// the default is returned and a later read checks again.
					if (!avatarProvider.IsInProgress)
						Task.Run(() =>
						{
							avatar = avatarProvider.GetAvatar(userInfo);
							// Runs on a thread-pool thread, after the field has been set.
							RaisePropertyChangedAuto("Avatar");
						});

					return avatarProvider.GetDefault();
				}

				return avatar;
			}
		}

		public IViewModelCommand Command
		{
			get { return command; }
			set { command = value; }
		}

		public string Email { get { if (userInfo != null) return userInfo.Email; else return string.Empty; } }
		public string UserName { get { if (userInfo != null) return userInfo.UserName; else return string.Empty; } }
		public string RecId { get { if (userInfo != null) return userInfo.RecId; else return string.Empty; } }
		public string Organization { get { if (userInfo != null) return userInfo.Organisation; else return string.Empty; } }

		public UserInfo GetUserInfo()
		{
			if (userInfo != null)
			{
				return userInfo;
			}
			else
			{
				var info = userInfoFactory();
				// With userInfo null, UserName and Email are both empty strings, so the new
				// instance gets an empty name and email.
				info.UserName = UserName;
				info.Email = Email;
				return info;
			}
		}

		public override string ToString()
		{
			return string.Format("{0} <{1}>", UserName, Email);
		}
	}

}
