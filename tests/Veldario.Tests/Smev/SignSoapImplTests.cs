/*
 * Tests SignSoapImpl directly on in-memory envelopes. It checks that the Body is signed under its
 * existing or a generated wsu:Id with the Header placed before it, and that signing twice leaves a
 * single SMEV signature next to another actor's Security header. It also checks that a certificate
 * whose key was not copied to the key folder fails with a CryptographicException. Each test makes
 * its own GostTestCert and checks the result with its AssertSigned.
 */
using System.Security.Cryptography;
using System.Xml;
using Veldario.SoltaVel.Smev;
using Veldario.SoltaVel.Smev.Sign;
using Xunit;

namespace Veldario.Tests.Smev
{
    public class SignSoapImplTests
    {
        /// <summary>
        /// Declares the wsu prefix on the envelope, so test envelopes can give the Body a wsu:Id.
        /// </summary>
        private const string Open = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:wsu=\"" + GostTestCert.WsuNs + "\">";

        private static XmlDocument Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// The first case has an empty Header and a Body without an Id and expects the Id "body";
        /// the second has no Header and expects its Id "msg" to be kept and a Header added before
        /// the Body.
        /// </summary>
        [Theory]
        [InlineData(Open + "<s:Header/><s:Body><m xmlns=\"urn:m\">1</m></s:Body></s:Envelope>", "body")]
        [InlineData(Open + "<s:Body wsu:Id=\"msg\"><m xmlns=\"urn:m\">1</m></s:Body></s:Envelope>", "msg")]
        public void BodyIsSignedUnderItsIdInAHeaderBeforeIt(string envelope, string bodyId)
        {
            var gost = new GostTestCert();
            var signed = new SignSoapImpl(gost.Certificate, MR.MR244).SignSoapOV(Load(envelope));

            // Child 0 must be the Header and child 1 the Body, including the case where the Header
            // was missing.
            Assert.Equal(new[] { "Header", "Body" }, new[] { signed.DocumentElement.ChildNodes[0].LocalName, signed.DocumentElement.ChildNodes[1].LocalName });
            Assert.Equal(bodyId, ((XmlElement)signed.DocumentElement.ChildNodes[1]).GetAttribute("Id", GostTestCert.WsuNs));
            gost.AssertSigned(signed);
        }

        [Fact]
        public void SigningAgainReplacesTheSmevSignatureAndKeepsOtherActors()
        {
            var gost = new GostTestCert();
            var soap = Load(Open + "<s:Header><wsse:Security xmlns:wsse=\"" + GostTestCert.WsseNs + "\" s:actor=\"http://smev.gosuslugi.ru/actors/recipient\"/></s:Header>"
                + "<s:Body><m xmlns=\"urn:m\">1</m></s:Body></s:Envelope>");
            var signer = new SignSoapImpl(gost.Certificate, MR.MR255);
            signer.SignSoapOV(soap);
            signer.SignSoapOV(soap);

            // A count of two means the second signing replaced the smev Security header instead of
            // adding a third.
            var actors = soap.GetElementsByTagName("Security", GostTestCert.WsseNs);
            Assert.Equal(2, actors.Count);
            // The recipient's header stays first, with its actor attribute read in the SOAP 1.1
            // envelope namespace.
            Assert.Equal("http://smev.gosuslugi.ru/actors/recipient", ((XmlElement)actors[0]).GetAttribute("actor", "http://schemas.xmlsoap.org/soap/envelope/"));
            // Verifies that the smev signature left in place matches the current Body.
            gost.AssertSigned(soap);
        }

        [Fact]
        public void CertificateWithoutPrivateKeyIsNotSigned()
        {
            var gost = new GostTestCert(keyInFolder: false);
            var error = Assert.Throws<CryptographicException>(() =>
                new SignSoapImpl(gost.Certificate, MR.MR255).SignSoapOV(Load(Open + "<s:Body/></s:Envelope>")));
            // The error names the CryptoAPI call that fails to get the certificate's private key.
            Assert.Contains("CryptAcquireCertificatePrivateKey", error.Message);
        }
    }
}
