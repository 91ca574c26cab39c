using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Veldario.SoltaVel.Modules.Api.Crypto;
using Veldario.SoltaVel.Smev;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for a SOAP signing plug-in (ISoapCryptoOVProvider): Update asks its setting whether it is switched on;
    /// signing adds a Signature element holding the SHA-256 of the message and the signer's name. No key is used.
    /// </summary>
    public class HostSoapCryptoOVProvider : ISoapCryptoOVProvider
    {
        private readonly Func<bool> setting;

        public HostSoapCryptoOVProvider(string name, uint priority, Func<bool> setting)
        {
            Name = name;
            Priority = priority;
            this.setting = setting;
        }

        public string Name { get; }

        public bool IsEnabled { get; private set; }

        public uint Priority { get; }

        public int Updates { get; private set; }

        public void Update()
        {
            Updates++;
            IsEnabled = setting();
        }

        public XmlDocument SignSoapOV(XmlDocument document, MR mr)
        {
            using (var sha = SHA256.Create())
            {
                var signature = document.CreateElement("Signature");
                signature.SetAttribute("signer", Name);
                signature.InnerText = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(document.OuterXml)));
                document.DocumentElement.AppendChild(signature);
            }
            return document;
        }
    }
}
