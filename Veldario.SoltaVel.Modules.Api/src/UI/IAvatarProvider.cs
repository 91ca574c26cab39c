/*
 * Contract that turns a user into an avatar URI, supplies a default URI and reports an in-progress
 * flag.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface IAvatarProvider
	{
		Uri GetAvatar(UserInfo user);
		Uri GetDefault();
		bool IsInProgress { get; }
	}
}
