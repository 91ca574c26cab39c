using System;
using System.IO;
using Veldario.SoltaVel.Modules.Api.UI;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>Stand-in for the client's avatar provider: a user's avatar is the picture named by the user id in a folder.</summary>
    public class HostAvatarProvider : IAvatarProvider
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "avatars");

        public bool IsInProgress => false;

        public Uri GetAvatar(UserInfo user) => new Uri(Path.Combine(folder, user.RecId + ".png"));

        public Uri GetDefault() => new Uri(Path.Combine(folder, "default.png"));
    }
}
