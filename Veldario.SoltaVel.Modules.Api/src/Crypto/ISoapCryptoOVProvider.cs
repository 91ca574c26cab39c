using System.Xml;
using Veldario.SoltaVel.Smev;

namespace Veldario.SoltaVel.Modules.Api.Crypto
{
    /// <summary>
    /// Signs SOAP messages with the signature of the authority (ЭП-ОВ).
    /// </summary>
    public interface ISoapCryptoOVProvider
    {
        bool IsEnabled { get; }

        uint Priority { get; }

        void Update();

        XmlDocument SignSoapOV(XmlDocument document, MR mr);
    }
}
