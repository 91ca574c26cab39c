/*
 * Adds the SMEV authority signature to a SOAP envelope in place and returns that same document.
 * SignSoapOV first finds or creates the Header, drops an earlier smev Security block and makes
 * sure the Body has a wsu:Id. It then builds the whole Security tree with DigestValue and
 * SignatureValue still empty. Next it opens the certificate's private key through CryptoAPI,
 * hashes the canonical Body into DigestValue, and signs the canonical SignedInfo into
 * SignatureValue. Hash, HashValue and Sign share one provider handle that lives only inside the
 * using block, and any failed native call becomes a CryptographicException built by Error.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Veldario.SoltaVel.Smev.Sign
{
    /// <summary>
    /// The SMEV ЭП-ОВ: a WS-Security header for the actor smev holding the certificate as a
    /// BinarySecurityToken and an XMLDSig signature over the Body (exclusive c14n, GOST R 34.11-94
    /// digest, GOST R 34.10-2001 signature). The digest and the signature are made through CryptoAPI
    /// (Win32Ext) with the certificate's private key.
    /// </summary>
    public class SignSoapImpl : ISignSoap
    {
        private const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string DsNs = "http://www.w3.org/2000/09/xmldsig#";
        private const string SmevActor = "http://smev.gosuslugi.ru/actors/smev";
        private const string X509v3 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
        private const string Base64Binary = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
        private const string ExcC14N = "http://www.w3.org/2001/10/xml-exc-c14n#";
        private const string GostSignature = "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411";
        private const string GostDigest = "http://www.w3.org/2001/04/xmldsig-more#gostr3411";
        /// <summary>
        /// BodyId is given only to a Body that has no wsu:Id. TokenId is the wsu:Id of the
        /// certificate token, which KeyInfo points back to as "#CertId".
        /// </summary>
        private const string BodyId = "body";
        private const string TokenId = "CertId";

        /// <summary>
        /// These two encoding flags are combined for CertCreateCertificateContext.
        /// </summary>
        private const int X509_ASN_ENCODING = 0x1;
        private const int PKCS_7_ASN_ENCODING = 0x10000;
        private const uint CALG_GR3411 = 0x801E;
        private const uint HP_HASHVAL = 2;

        private readonly X509Certificate2 _certificate;

        /// <param name="certificate">The authority's certificate; its private key is found by CryptoAPI.</param>
        /// <param name="mr">The МР version the message follows; the ЭП-ОВ rules at hand name nothing that differs between them.</param>
        public SignSoapImpl(X509Certificate2 certificate, MR mr)
        {
            _certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        public XmlDocument SignSoapOV(XmlDocument soap)
        {
            var envelope = soap.DocumentElement;
            var soapNs = envelope.NamespaceURI;
            // Only direct children in the envelope's own namespace count, so the SOAP namespace is
            // taken from the document rather than fixed.
            var body = Child(envelope, soapNs, "Body") ?? throw new ArgumentException("SOAP Body not found", nameof(soap));
            var header = Child(envelope, soapNs, "Header");
            // A missing Header is created with the envelope's prefix and namespace and placed just
            // before Body.
            if (header == null)
                header = (XmlElement)envelope.InsertBefore(soap.CreateElement(envelope.Prefix, "Header", soapNs), body);

            // One ЭП-ОВ a message: a former signature for the actor smev is replaced.
            foreach (XmlElement old in header.GetElementsByTagName("Security", WsseNs))
                if (old.ParentNode == header && old.GetAttribute("actor", soapNs) == SmevActor)
                {
                    header.RemoveChild(old);
                    // The loop stops at the first match, so at most one block is removed and the
                    // node list is not walked after it has changed.
                    break;
                }

            var bodyId = body.GetAttribute("Id", WsuNs);
            // GetAttribute gives an empty string when wsu:Id is absent. An existing id is reused
            // as is, so wsu:Id="msg1" yields Reference URI "#msg1".
            if (bodyId.Length == 0)
            {
                bodyId = BodyId;
                body.SetAttributeNode(soap.CreateAttribute("wsu", "Id", WsuNs)).Value = bodyId;
            }

            var security = Add(header, "wsse", "Security", WsseNs);
            // The actor attribute is set in the envelope namespace, which is the same one the
            // removal step above matches when the message is signed again.
            security.SetAttributeNode("actor", soapNs).Value = SmevActor;
            var token = Add(security, "wsse", "BinarySecurityToken", WsseNs);
            token.SetAttribute("EncodingType", Base64Binary);
            token.SetAttribute("ValueType", X509v3);
            token.SetAttributeNode(soap.CreateAttribute("wsu", "Id", WsuNs)).Value = TokenId;
            // The token carries the certificate's DER bytes as base64.
            token.InnerText = Convert.ToBase64String(_certificate.RawData);

            var signature = Add(security, "ds", "Signature", DsNs);
            var signedInfo = Add(signature, "ds", "SignedInfo", DsNs);
            Add(signedInfo, "ds", "CanonicalizationMethod", DsNs).SetAttribute("Algorithm", ExcC14N);
            Add(signedInfo, "ds", "SignatureMethod", DsNs).SetAttribute("Algorithm", GostSignature);
            var reference = Add(signedInfo, "ds", "Reference", DsNs);
            reference.SetAttribute("URI", "#" + bodyId);
            Add(Add(reference, "ds", "Transforms", DsNs), "ds", "Transform", DsNs).SetAttribute("Algorithm", ExcC14N);
            Add(reference, "ds", "DigestMethod", DsNs).SetAttribute("Algorithm", GostDigest);
            // DigestValue and SignatureValue stay empty until the key is open, and are filled
            // below.
            var digestValue = Add(reference, "ds", "DigestValue", DsNs);
            var signatureValue = Add(signature, "ds", "SignatureValue", DsNs);
            var tokenReference = Add(Add(signature, "ds", "KeyInfo", DsNs), "wsse", "SecurityTokenReference", WsseNs);
            var tokenLink = Add(tokenReference, "wsse", "Reference", WsseNs);
            tokenLink.SetAttribute("URI", "#" + TokenId);
            tokenLink.SetAttribute("ValueType", X509v3);

            // A separate CryptoAPI certificate context is built from the DER bytes so that
            // CryptoAPI can find the private key.
            var certContext = Win32Ext.CertCreateCertificateContext(X509_ASN_ENCODING | PKCS_7_ASN_ENCODING, _certificate.RawData, _certificate.RawData.Length);
            if (certContext == IntPtr.Zero)
                throw Error("CertCreateCertificateContext");
            try
            {
                var hProv = IntPtr.Zero;
                uint keySpec = 0;
                var callerFree = false;
                // With flags 0, this returns the provider, the key pair to sign with (keySpec),
                // and callerFree. callerFree says whether the caller must release the provider and
                // becomes the ownership flag of SafeProvHandleCP.
                if (!Win32Ext.CryptAcquireCertificatePrivateKey(certContext, 0, IntPtr.Zero, ref hProv, ref keySpec, ref callerFree))
                    throw Error("CryptAcquireCertificatePrivateKey");
                using (var prov = new SafeProvHandleCP(hProv, callerFree))
                {
                    // The Body digest must be written before SignedInfo is canonicalized, because
                    // SignedInfo contains DigestValue. In the opposite order an empty DigestValue
                    // would be signed.
                    using (var bodyHash = Hash(prov, Canonicalize(body)))
                        digestValue.InnerText = Convert.ToBase64String(HashValue(bodyHash));
                    // The SignedInfo hash object itself is signed. KeyInfo and SignatureValue lie
                    // outside SignedInfo, so they are not covered by the signature.
                    using (var signedInfoHash = Hash(prov, Canonicalize(signedInfo)))
                        signatureValue.InnerText = Convert.ToBase64String(Sign(signedInfoHash, keySpec));
                }
            }
            finally
            {
                // The context is freed on success and on any exception, after the provider handle
                // has already been disposed.
                Win32Ext.CertFreeCertificateContext(certContext);
            }
            return soap;
        }

        private static XmlElement Child(XmlElement parent, string ns, string localName)
        {
            foreach (XmlNode node in parent.ChildNodes)
                if (node is XmlElement element && element.LocalName == localName && element.NamespaceURI == ns)
                    return element;
            return null;
        }

        private static XmlElement Add(XmlElement parent, string prefix, string localName, string ns)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(prefix, localName, ns));
        }

        /// <summary>Exclusive c14n of the element, as the reference and SignedInfo are digested.</summary>
        private static byte[] Canonicalize(XmlElement element)
        {
            // The transform reads a whole document, so the element is reloaded on its own from
            // OuterXml. PreserveWhitespace keeps whitespace text nodes, so they appear in the
            // canonical bytes.
            var part = new XmlDocument { PreserveWhitespace = true };
            part.LoadXml(element.OuterXml);
            var transform = new XmlDsigExcC14NTransform();
            transform.LoadInput(part);
            using (var output = (Stream)transform.GetOutput(typeof(Stream)))
            using (var bytes = new MemoryStream())
            {
                output.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// Creates a hash object with the shared provider and no key, pins data so CryptHashData
        /// gets a pointer, and returns the open handle. The caller must dispose it.
        /// </summary>
        private static unsafe SafeHashHandleCP Hash(SafeProvHandleCP prov, byte[] data)
        {
            var hash = new SafeHashHandleCP();
            if (!Win32Ext.CryptCreateHash(prov, CALG_GR3411, new SafeKeyHandleCP(), 0, ref hash))
                throw Error("CryptCreateHash");
            fixed (byte* p = data)
            {
                if (!Win32Ext.CryptHashData(hash, p, (uint)data.Length, 0))
                    throw Error("CryptHashData");
            }
            return hash;
        }

        private static byte[] HashValue(SafeHashHandleCP hash)
        {
            uint length = 0;
            // The first call, with no buffer, only reports the needed size in length. The second
            // call fills a buffer of that size.
            if (!Win32Ext.CryptGetHashParam(hash, HP_HASHVAL, null, ref length, 0))
                throw Error("CryptGetHashParam");
            var value = new byte[length];
            if (!Win32Ext.CryptGetHashParam(hash, HP_HASHVAL, value, ref length, 0))
                throw Error("CryptGetHashParam");
            return value;
        }

        /// <summary>CryptoAPI gives the GOST signature little-endian; XMLDSig takes it big-endian.</summary>
        private static byte[] Sign(SafeHashHandleCP hash, uint keySpec)
        {
            uint length = 0;
            // Like HashValue, the first call asks for the size and the second writes the
            // signature.
            if (!Win32Ext.CryptSignHash(hash, keySpec, null, 0, null, ref length))
                throw Error("CryptSignHash");
            var signature = new byte[length];
            if (!Win32Ext.CryptSignHash(hash, keySpec, null, 0, signature, ref length))
                throw Error("CryptSignHash");
            // This trims the array to the length the second call reports. Reversing then turns the
            // order around, e.g. bytes 0A 0B 0C become 0C 0B 0A.
            Array.Resize(ref signature, (int)length);
            Array.Reverse(signature);
            return signature;
        }

        private static CryptographicException Error(string function)
        {
            // The last Win32 error is shown as eight zero-padded uppercase hex digits, so error 5
            // reads "CryptSignHash failed: 0x00000005".
            return new CryptographicException(string.Format("{0} failed: 0x{1:X8}", function, Marshal.GetLastWin32Error()));
        }
    }
}
