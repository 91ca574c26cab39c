using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Signing with the current user's key; the caller hands it in.
    /// </summary>
    public interface ISignCryptography
    {
        byte[] Sign(IStreamSource source);

        UserInfo GetUserFromSignature(byte[] signature);
    }
}
