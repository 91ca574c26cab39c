/*
 * Contract with one method that resolves a user's information to an avatar source URI.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface IAvatarSource
	{
		Uri GetAvatarSource(UserInfo userInfo);
	}
}
