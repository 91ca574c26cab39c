/*
 * Exposes the current user and an Impersonate call that takes another UserInfo.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface ICurrentUserProvider
    {
        UserInfo CurrentUser { get; }
        void Impersonate(UserInfo newUser);
    }
}
