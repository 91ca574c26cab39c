/*
 * Checks the SignOV WCF service end to end. A GOST test certificate is added to the current user's
 * personal store and the example host is started on a free local port. A client channel then asks
 * the service to sign an envelope by the certificate's thumbprint, and asks again with a
 * thumbprint that is not in the store, expecting a fault. The work runs on a separate thread, and
 * a finally block closes the channel factory and host and removes the certificate from the store.
 */
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;
using Veldario.SignOVHost;
using Veldario.SoltaVel.SignOVService;
using Veldario.SoltaVel.Smev;
using Xunit;

namespace Veldario.Tests.Smev
{
    public class SignOVServiceTests
    {
        private const string Envelope = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:smev=\"http://smev.gosuslugi.ru/rev120315\">"
            + "<soapenv:Header/><soapenv:Body><smev:Request><smev:AppData a=\"1\">Запрос</smev:AppData></smev:Request></soapenv:Body></soapenv:Envelope>";

        /// <summary>
        /// Mono's ServiceHost leaves an ambient transaction on the thread that opens it, which breaks database work
        /// of later tests on that thread (NHibernate enlists in it): the host runs on a thread of its own.
        /// </summary>
        [Fact]
        public void SignOVReturnsEnvelopeSignedWithCertificateOfThumbprint()
        {
            // Set on the worker thread and read only after Join, so the exception it holds has
            // been fully written.
            Exception failure = null;
            var thread = new System.Threading.Thread(() =>
            {
                try { SignOVOverWcf(); }
                catch (Exception e) { failure = e; }
            });
            thread.Start();
            thread.Join();
            // ExceptionDispatchInfo rethrows on the test thread with the original stack trace, so
            // xUnit reports the real failure.
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static void SignOVOverWcf()
        {
            var gost = new GostTestCert();
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // The service finds the certificate in this store by thumbprint, so it must be added
            // before the call.
            store.Add(gost.Certificate);
            var address = new Uri("http://127.0.0.1:" + Program.FreePort() + "/SignOV");
            var host = Program.Start(address);
            var factory = new ChannelFactory<ISignOVServive>(new BasicHttpBinding(), address.ToString());
            try
            {
                var client = factory.CreateChannel();
                var signed = new XmlDocument();
                // The reply is the signed envelope as a string; it is loaded into a document so
                // AssertSigned can check it.
                signed.LoadXml(client.SignOV(new RequestSignOV { MR = MR.MR255, SOAP = Envelope, Thumbprint = gost.Certificate.Thumbprint }));
                gost.AssertSigned(signed);

                var fault = Assert.Throws<FaultException<ExceptionDetail>>(() =>
                    client.SignOV(new RequestSignOV { MR = MR.MR255, SOAP = Envelope, Thumbprint = "00112233445566778899AABBCCDDEEFF00112233" }));
                // The service's Russian message states that the certificate was not found in the
                // certificate store.
                Assert.Contains("не найден в хранилище сертификатов", fault.Message);
            }
            finally
            {
                // Abort drops the channels without a graceful close, so cleanup still runs after a
                // failed call.
                factory.Abort();
                host.Close();
                store.Remove(gost.Certificate);
                store.Close();
            }
        }
    }
}
