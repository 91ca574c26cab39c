/*
 * Signs a SOAP XML string as a WCF service, using a certificate from the Windows personal (My)
 * store. The constructor reads the default thumbprint and store location from app settings and
 * resolves that certificate once. Each SignOV call may override it with a thumbprint from the
 * request, looked up in the same store location. The request's XML is parsed and handed with the
 * request's MR to SignSoapImpl, and the document it returns is serialized back to a string.
 * Failures are logged and rethrown to the caller.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using Veldario.SoltaVel.Smev;
using Veldario.SoltaVel.Smev.Sign;
using NLog;
using System.Configuration;
using System.Xml;


namespace Veldario.SoltaVel.SignOVService
{
    /// <summary>
    /// Data contract for the SignOV operation: SOAP carries the XML text to sign, and a non-empty
    /// Thumbprint overrides the configured certificate.
    /// </summary>
    [DataContract]
    public class RequestSignOV
    {
        [DataMember]
        public MR MR { get; set; }

        [DataMember]
        public string SOAP { get; set; }

        [DataMember]
        public string Thumbprint { get; set; }
    }

    [ServiceContract]
    public interface ISignOVServive
    {

        [OperationContract]
        string SignOV(RequestSignOV request);
    }



    public class SignOVServive : ISignOVServive
    {
        /// <summary>
        /// Default certificate resolved once in the constructor; it is null when the configured
        /// thumbprint is not found, so any call without its own thumbprint then fails.
        /// </summary>
        private readonly X509Certificate2 _certificate;

        Logger logger = LogManager.GetCurrentClassLogger();

        // Указанное в настройках расположение хранилища сертификатов
        private StoreLocation certificateLocation = StoreLocation.CurrentUser;

        public SignOVServive()
        {
           
            var thumbprint = ConfigurationManager.AppSettings["SignThumbprint"];
            var certificateLocationStr = ConfigurationManager.AppSettings["storeLocation"];

            logger.Info("SignOVServive start thumbprint: " + thumbprint + "; storeLocation:" + certificateLocationStr);

            // Any value other than exactly "CurrentUser", including a missing setting, selects
            // LocalMachine.
            if (certificateLocationStr == "CurrentUser")
            {
                certificateLocation = StoreLocation.CurrentUser;
               
            }
            else
            {
                certificateLocation = StoreLocation.LocalMachine;
            }

            _certificate = FindCertificate(thumbprint);

            logger.Debug("SignOVServive this._certificate: " + (_certificate != null ? _certificate.Thumbprint : "null"));

        }

        /// <summary>
        /// Returns the first match in the My store at certificateLocation, or null after logging an
        /// error. Passing false for validOnly lets expired or untrusted certificates match too.
        /// </summary>
        private X509Certificate2 FindCertificate(string thumbprint)
        {
            X509Certificate2 certificate = null;

            var store = new X509Store(StoreName.My, certificateLocation);
            store.Open(OpenFlags.ReadOnly);
            var certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            store.Close();

            if (certs.Count > 0)
            {
                certificate = certs[0];
            }
            else
            {
                logger.Error("Сертификат, указанный в настройках не найден в хранилище сертификатов. thumbprint: " + thumbprint);
            }

            return certificate;
        }

        /// <summary>
        /// Returns an empty string for a null request; otherwise it returns the signed XML or
        /// throws.
        /// </summary>
        public string SignOV(RequestSignOV request)
        {
            string result = string.Empty;

            var signingCertificate = _certificate;

            if (request != null)
            {
                try
                {
                    // A request thumbprint that is not found leaves signingCertificate null, so
                    // the default certificate is not used as a fallback.
                    if (!string.IsNullOrEmpty(request.Thumbprint))
                    {
                        signingCertificate = FindCertificate(request.Thumbprint);
                    }

                    if (signingCertificate == null)
                    {
                        logger.Error("Сертификат, указанный в настройках не найден в хранилище сертификатов. thumbprint: "+ request.Thumbprint);

                        throw new Exception("Сертификат, указанный в настройках не найден в хранилище сертификатов");
                    }

                    ISignSoap signer = new SignSoapImpl(signingCertificate, request.MR);

                    var doc = new XmlDocument();
                    // LoadXml throws on null or malformed SOAP, and that exception is logged and
                    // rethrown by the catch below.
                    doc.LoadXml(request.SOAP);

                    logger.Debug("Получили запрос для подписи. MR: " + request.MR.ToString());

                    doc = signer.SignSoapOV(doc);

                    logger.Debug("Получили подписанный запрос");

                    result = doc.OuterXml;

                    logger.Debug(result);

                }
                catch (Exception ex)
                {
                    logger.ErrorException("SignOV error", ex);
                    throw ex;
                }
            }

            return result;
        }
    }
}
