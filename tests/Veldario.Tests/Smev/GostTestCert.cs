/*
 * Generates a throwaway GOST R 34.10-2001 key and self-signed certificate with the openssl command
 * line, in a fresh temporary folder for each instance, and checks signed SOAP envelopes against
 * it. The constructor's openssl steps must run in order, because each one reads the file the step
 * before it wrote. AssertSigned applies exclusive canonicalization to the Body and the SignedInfo,
 * writes the results next to the key files, and has openssl recompute the digest and verify the
 * signature with the extracted public key. Every openssl call runs in the instance folder and
 * fails the test on a nonzero exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace Veldario.Tests.Smev
{
    /// <summary>
    /// A GOST R 34.10-2001 test certificate made with OpenSSL's GOST engine, its key in the folder the CryptoAPI
    /// stand-in (stubs/cryptoapi) reads; checks digests and signatures with openssl.
    /// </summary>
    public sealed class GostTestCert
    {
        /// <summary>
        /// One fixed folder under the temp path, shared by every instance, unlike the per-instance
        /// folder in _dir.
        /// </summary>
        public static readonly string KeyDir = Path.Combine(Path.GetTempPath(), "veldario-test-csp-keys");
        public const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        public const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public const string DsNs = "http://www.w3.org/2000/09/xmldsig#";

        private readonly string _dir;
        public readonly X509Certificate2 Certificate;

        public GostTestCert(bool keyInFolder = true)
        {
            Directory.CreateDirectory(KeyDir);
            // Sets CSP_KEY_DIR for the whole process, so it points at KeyDir for every test that
            // runs afterwards.
            Environment.SetEnvironmentVariable("CSP_KEY_DIR", KeyDir);
            // The GUID in "N" format is 32 hex digits with no hyphens, which keeps the files of
            // separate instances apart.
            _dir = Path.Combine(Path.GetTempPath(), "gost-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            // The key file written here feeds the certificate request on the next line, and the
            // certificate feeds the public-key export after that.
            OpenSsl("genpkey -engine gost -algorithm gost2001 -pkeyopt paramset:A -out key.pem");
            // The certificate is self-signed, DER-encoded, valid for one day and has the subject
            // CN=test.
            OpenSsl("req -engine gost -new -x509 -key key.pem -md_gost94 -days 1 -subj /CN=test -outform DER -out cert.cer");
            // pub.pem is the key that AssertSigned passes to openssl to verify the signature.
            OpenSsl("x509 -engine gost -inform DER -in cert.cer -pubkey -noout -out pub.pem");
            Certificate = new X509Certificate2(Path.Combine(_dir, "cert.cer"));
            // The key is stored under the certificate's thumbprint, overwriting any earlier copy;
            // with keyInFolder false no key file exists for this certificate.
            if (keyInFolder)
                File.Copy(Path.Combine(_dir, "key.pem"), Path.Combine(KeyDir, Certificate.Thumbprint + ".pem"), true);
        }

        /// <summary>Checks the ЭП-ОВ with openssl: the certificate in the token, the GOST R 34.11-94 digest of the
        /// exclusive-canonical Body, the signature of the canonical SignedInfo against the certificate's public key.</summary>
        public void AssertSigned(XmlDocument soap)
        {
            var ns = new XmlNamespaceManager(soap.NameTable);
            ns.AddNamespace("wsse", WsseNs);
            ns.AddNamespace("ds", DsNs);
            // Header and actor are matched by local name, so any SOAP envelope prefix works; only
            // the Security header whose actor is the smev one is taken.
            var security = soap.SelectSingleNode("/*/*[local-name()='Header']/wsse:Security[@*[local-name()='actor']='http://smev.gosuslugi.ru/actors/smev']", ns);
            // The token must carry exactly the base64 of the certificate's DER bytes.
            Assert.Equal(Convert.ToBase64String(Certificate.RawData), security.SelectSingleNode("wsse:BinarySecurityToken", ns).InnerText);
            var uri = ((XmlElement)security.SelectSingleNode("ds:Signature/ds:SignedInfo/ds:Reference", ns)).GetAttribute("URI");
            var body = (XmlElement)soap.SelectSingleNode("/*/*[local-name()='Body']");
            // The Reference must point to the Body as "#" followed by the Body's wsu:Id.
            Assert.Equal("#" + body.GetAttribute("Id", WsuNs), uri);

            // openssl writes the raw binary digest, which is then compared in base64 with the
            // DigestValue.
            File.WriteAllBytes(Path.Combine(_dir, "body.c14n"), ExcC14N(body));
            OpenSsl("dgst -engine gost -md_gost94 -binary -out body.digest body.c14n");
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(_dir, "body.digest"))),
                security.SelectSingleNode("ds:Signature/ds:SignedInfo/ds:Reference/ds:DigestValue", ns).InnerText);

            // The canonical SignedInfo bytes are what openssl verifies, using the SignatureValue
            // decoded to raw bytes.
            File.WriteAllBytes(Path.Combine(_dir, "signedinfo.c14n"), ExcC14N((XmlElement)security.SelectSingleNode("ds:Signature/ds:SignedInfo", ns)));
            File.WriteAllBytes(Path.Combine(_dir, "signature"), Convert.FromBase64String(security.SelectSingleNode("ds:Signature/ds:SignatureValue", ns).InnerText));
            // openssl dgst -verify prints "Verified OK" when the signature matches the public key.
            Assert.Contains("Verified OK", OpenSsl("dgst -engine gost -md_gost94 -verify pub.pem -signature signature signedinfo.c14n"));
        }

        /// <summary>Exclusive c14n of the element's node-set within its own document.</summary>
        private static byte[] ExcC14N(XmlElement element)
        {
            var transform = new XmlDsigExcC14NTransform();
            // The XPath selects the element, its descendants, their attributes and their namespace
            // nodes, so namespaces declared on ancestors are taken into account during
            // canonicalization.
            transform.LoadInput(element.SelectNodes("descendant-or-self::node() | descendant-or-self::*/@* | descendant-or-self::*/namespace::*"));
            using (var output = new MemoryStream())
            {
                ((Stream)transform.GetOutput(typeof(Stream))).CopyTo(output);
                return output.ToArray();
            }
        }

        private string OpenSsl(string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments)
            {
                WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                // stdout and stderr are joined into one string, which becomes the assertion
                // message on failure and the return value on success.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "openssl " + arguments + ": " + output);
                return output;
            }
        }
    }
}
