/*
 * Print command that can execute for any non-null parameter. Executing it passes the parameter to
 * the injected factory and discards the PdfXmlDocument the factory returns.
 */
using System;
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class DefaultPrintCommand : ViewModelCommand, IPrintCommand
	{
		private readonly Func<object, PdfXmlDocument> pdfXmlFactory;

		public DefaultPrintCommand(Func<object, PdfXmlDocument> pdfXmlFactory)
		{
			this.pdfXmlFactory = pdfXmlFactory;
		}

		public override bool CanExecute(object parameter)
		{
			return parameter != null;
		}

		public override void Execute(object parameter)
		{
			pdfXmlFactory(parameter);
		}

	}
}
