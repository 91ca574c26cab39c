/*
 * Signing provider that reports itself enabled with priority 0, but whose SignSoapOV always
 * throws, asking the user to set signing parameters in Settings.
 */
using System;
using System.Xml;
using Veldario.SoltaVel.Modules.Api.Crypto;
using Veldario.SoltaVel.Smev;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class EmptySoapCryptoOVProvider : ISoapCryptoOVProvider
	{
		public bool IsEnabled
		{
			get { return true; }
		}

		public XmlDocument SignSoapOV(XmlDocument soap, MR mr)
		{
			throw new Exception("Установите параметры подписи в меню \"Настройки\"");
		}

		public void Update()
		{
		}

		public uint Priority
		{
			get { return 0; }
		}
	}
}
