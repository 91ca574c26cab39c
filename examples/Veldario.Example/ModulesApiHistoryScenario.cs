/*
 * Builds a container with a task component, a printer, access rules and two SOAP signing
 * providers, then runs four checks in turn. A task made from the host-task template gets a new
 * status and performer and is committed; the file is then rebuilt from its stored history, and
 * each modification is printed through its view model. Next an attachment is printed, the access
 * manager is asked about two ids, and a SOAP envelope is signed.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Autofac;
using Veldario.AttributeSource;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.ApiModel;
using Veldario.SoltaVel.Modules.Api.Crypto;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;
using Veldario.SoltaVel.Modules.Api.Services;
using Veldario.SoltaVel.Smev;

namespace Veldario.Example
{
    /// <summary>004 change history, print, access and signing: a task changed and its history read back from the store,
    /// an attachment printed, file access asked of the rules, a SOAP message signed by the chosen provider.</summary>
    public static class ModulesApiHistoryScenario
    {
        public static void Run()
        {
            // The printer is kept in a variable so its Printed list can be read after the print
            // command runs.
            var printer = new HostPrintProvider(".txt");
            using (var c = Client.BuildContainer(HostUsers.Anna(), b =>
            {
                b.RegisterType<HostTaskComponent>().As<IFileComponent>().SingleInstance();
                b.RegisterInstance(printer).As<IPrintProvider>();
                b.RegisterInstance(new HostFileAccessRules("закрытое")).As<IFileAccessRulesProvider>();
                // Two providers are registered under the same service, one whose predicate returns
                // true and one whose predicate returns false; the selector below picks between
                // them.
                b.RegisterInstance(new HostSoapCryptoOVProvider("ключ организации", 5, () => true)).As<ISoapCryptoOVProvider>();
                b.RegisterInstance(new HostSoapCryptoOVProvider("ключ отключён", 9, () => false)).As<ISoapCryptoOVProvider>();
            }))
            {
                var file = c.Resolve<File>();
                file.RecID = c.Resolve<IIdGenerator<File>>().GenerateId(file);
                var template = file.ComponentCollection.GetComponent("host-task").BuildFileTemplateComponent();
                template.Attributes.ExtendAttribute("Проверить заявку");
                var component = file.CreateComponentByTemplate(template);
                var tasks = c.Resolve<TaskLogicService>();
                tasks.ChangeStatus((ITask)component.Data, component, StatusItem.InWork);
                tasks.ChangePerformer((ITask)component.Data, component, HostUsers.Boris());
                file.CommitChanges();

                File stored;
                // The TypedParameter hands file.RecID to the builder's string constructor
                // parameter; the using block disposes the builder once the file is rebuilt.
                using (var history = c.Resolve<HistoricalFileBuilder>(new TypedParameter(typeof(string), file.RecID)))
                    stored = history.BuildFile(history.GetHistory());
                var types = c.Resolve<IModificationTypeCollection>();
                // Modifications are nested two levels deep under each log, which is why a second
                // SelectMany is needed.
                foreach (var change in stored.GetLogs().SelectMany(x => x.Modifications).SelectMany(x => x.Modifications))
                {
                    var vm = types.GetByTypeId(change.TypeId).GetViewModel(change, stored);
                    // Status and assignment changes print their from and to values; any other view
                    // model prints only its type name.
                    Console.WriteLine("004 history:  " + (vm is StatusChangedViewModel s ? s.Property + ": " + s.From + " -> " + s.To
                        : vm is TaskAssignedViewModel a ? a.Task + ": " + a.PropertyCaption + " -> " + a.To.UserName : vm.GetType().Name));
                }

                var attachment = file.GetAttachments().Ensure<Attachment>("справка.txt");
                attachment.Name = "справка.txt";
                attachment.Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("Справка выдана"));
                c.Resolve<IAttachmentPrintCommand>().Execute(attachment);
                Console.WriteLine("004 printed:  " + string.Join("; ", printer.Printed));

                var access = c.Resolve<IFileAccessManager>();
                // Asks the rules about the name they were built with and about this file's own id.
                Console.WriteLine("004 access:   закрытое " + access.CanAccept("закрытое") + ", " + file.RecID + " " + access.CanAccept(file.RecID));

                var soap = new XmlDocument();
                soap.LoadXml("<Envelope><Body>запрос</Body></Envelope>");
                c.Resolve<SoapCryptoOVProviderSelector>().GetProvider().SignSoapOV(soap, MR.MR255);
                Console.WriteLine("004 signed:   " + soap.OuterXml);
            }
        }
    }
}
