using System.Xml;

namespace Veldario.SoltaVel.Smev.Sign
{
    /// <summary>
    /// Signs a SMEV SOAP message with the authority's signature (ЭП-ОВ).
    /// </summary>
    public interface ISignSoap
    {
        /// <summary>Returns the envelope with the ЭП-ОВ in its WS-Security header.</summary>
        XmlDocument SignSoapOV(XmlDocument soap);
    }
}
