/*
 * Enumerates the states a certificate check can report, starting with Empty.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public enum CertificateStatusType
    {
        Empty,
        Valid,
        NotTrust,
        Expired,
        NotValid
    }
}
