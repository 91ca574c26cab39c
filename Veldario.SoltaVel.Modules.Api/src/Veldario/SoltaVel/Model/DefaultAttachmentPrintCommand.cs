/*
 * Command that prints an attachment through the first injected print provider able to handle it.
 * Each call builds a fresh context from the attachment with the factory and asks the providers in
 * their enumeration order. CanExecute reports whether any provider can handle the context, and
 * Execute prints with the first one that can.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.ApiModel;
using Veldario.SoltaVel.Modules.Api.Entities;
using NLog;

namespace Veldario.SoltaVel.Model
{
    public class DefaultAttachmentPrintCommand : IAttachmentPrintCommand
    {
        private readonly IEnumerable<IPrintProvider> printProviders;
        private Func<Attachment, AttachmentPrintProviderContext> factory;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public DefaultAttachmentPrintCommand(IEnumerable<IPrintProvider> printProviders,
            Func<Attachment, AttachmentPrintProviderContext> factory)
        {
            this.printProviders = printProviders;
            this.factory = factory;
        }


        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Any failure, including a parameter that is not an Attachment, is logged at error
            // level and reported as false rather than thrown.
            try
            {
                Attachment attachment = (Attachment) parameter;
                AttachmentPrintProviderContext context = factory(attachment);
                foreach (IPrintProvider printProvider in printProviders)
                {
                    if (printProvider.CanHandle(context)) return true;
                }
                return false;
            } catch (Exception ex)
            {
                if (logger.IsErrorEnabled) logger.ErrorException("Ошибка при обращении к команде печати", ex);
            }
            return false;
        }

        public void Execute(object parameter)
        {
            Attachment attachment = (Attachment) parameter;
            AttachmentPrintProviderContext attachmentPrintProviderContext = factory(attachment);
            IPrintProvider printProvider =
                printProviders.FirstOrDefault(
                    provider => provider.CanHandle(attachmentPrintProviderContext));
            // With no provider able to handle the context, nothing is printed and no error is
            // raised; exceptions from the cast, factory or provider are not caught here.
            if (printProvider != null) printProvider.Print(attachmentPrintProviderContext);
        }
    }
}
