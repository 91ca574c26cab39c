/*
 * Tests printing, previews, file access rules, impersonation, file-template dictionaries,
 * templates, id generators, application sections, notifications and SOAP signing. Most tests build
 * a container with Client.BuildContainer for a host user. They may register host providers through
 * the builder callback, then resolve the service under test and assert on what it produced. The
 * container is disposed at the end of each using block. Tests that need no container construct the
 * default implementations directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Autofac;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Model;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.ApiModel;
using Veldario.SoltaVel.Modules.Api.Crypto;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Modules;
using Veldario.SoltaVel.Modules.Api.Notifications;
using Veldario.SoltaVel.Smev;
using Xunit;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Tests.ModulesApi.History
{
    public class PrintAccessTests
    {
        /// <summary>
        /// Ensure&lt;Attachment&gt;(name) takes the attachment for that name from the file's
        /// collection. The content is stored as the UTF-8 bytes of text, so tests can compare
        /// printed or previewed text with what was written.
        /// </summary>
        private static Attachment Attach(File file, string name, string text)
        {
            var attachment = file.GetAttachments().Ensure<Attachment>(name);
            attachment.Name = name;
            attachment.Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes(text));
            return attachment;
        }

        [Fact]
        public void AttachmentIsPrintedByTheFirstProviderThatAcceptsIt()
        {
            // Each host provider accepts one extension. The pdf provider is registered first, so
            // the asserts below show that a provider which does not accept the attachment is
            // passed over even when it comes earlier.
            var pdf = new HostPrintProvider(".pdf");
            var txt = new HostPrintProvider(".txt");
            using (var c = Client.BuildContainer(HostUsers.Anna(), b =>
            {
                b.RegisterInstance(pdf).As<IPrintProvider>();
                b.RegisterInstance(txt).As<IPrintProvider>();
            }))
            {
                var file = c.Resolve<File>();
                var command = c.Resolve<IAttachmentPrintCommand>();
                var letter = Attach(file, "письмо.txt", "Добрый день");

                Assert.True(command.CanExecute(letter));
                command.Execute(letter);

                // The txt provider records each print as "name: text", and only that provider
                // received the letter.
                Assert.Equal(new[] { "письмо.txt: Добрый день" }, txt.Printed);
                Assert.Empty(pdf.Printed);
                // No registered provider takes .tif, so the command refuses it. A bare string is
                // refused because it is not an attachment.
                Assert.False(command.CanExecute(Attach(file, "scan.tif", "")));
                Assert.False(command.CanExecute("письмо.txt"));
            }
        }

        [Fact]
        public void PrintCommandBuildsThePdfXmlOfItsParameterThroughTheContainer()
        {
            using (var c = Client.BuildContainer(HostUsers.Anna()))
            {
                var command = c.Resolve<IPrintCommand>();
                // A null parameter is refused before anything is built.
                Assert.False(command.CanExecute(null));
                command.Execute(StatusItem.InWork);

                // The container supplies a factory from object to PdfXmlDocument. For a StatusItem
                // it gives the generic PdfXmlDocument<StatusItem>, whose root element is named
                // after the type and whose XML holds the value's name.
                var document = c.Resolve<Func<object, PdfXmlDocument>>()(StatusItem.InWork);

                Assert.IsType<PdfXmlDocument<StatusItem>>(document);
                Assert.Equal("StatusItem", document.DocumentElement.LocalName);
                Assert.Contains(">InWork<", document.OuterXml);
            }
        }

        [Fact]
        public void PreviewComesFromTheHighestPriorityProviderThatHandlesTheAttachment()
        {
            // A fresh GUID-named path under the temp folder keeps this home folder apart from
            // other runs.
            var home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var c = Client.BuildContainer(HostUsers.Anna(), b =>
            {
                b.RegisterInstance(new DefaultHomeFolderProvider(home)).As<IHomeFolderProvider>();
                // Two providers handle .txt, at priorities 1 and 5, and one handles .pdf at
                // priority 9.
                b.RegisterInstance(new HostPreviewProvider("текст", ".txt", 1)).As<IPreviewProvider>();
                b.RegisterInstance(new HostPreviewProvider("pdf", ".pdf", 9)).As<IPreviewProvider>();
                b.RegisterInstance(new HostPreviewProvider("блокнот", ".txt", 5)).As<IPreviewProvider>();
            }))
            {
                var file = c.Resolve<File>();
                var builder = c.Resolve<IPreviewBuilder>();

                // The .pdf provider at 9 does not handle .txt, so the .txt provider at 5 wins over
                // the one at 1. The preview holds only the first line of the text.
                Assert.Equal("блокнот: первая строка", builder.GetPreviewViewModel(file, Attach(file, "a.txt", "первая строка\nвторая")));
                // No provider handles .doc, so there is no preview.
                Assert.Null(builder.GetPreviewViewModel(file, Attach(file, "a.doc", "x")));
                // No content to read: each provider fails, the failure is logged and no preview is given.
                Assert.Null(builder.GetPreviewViewModel(file, new Attachment { Name = "b.txt" }));
            }
        }

        [Fact]
        public void FileAccessNeedsEveryRuleProviderToAgree()
        {
            // The second container has no rule providers and is used as the baseline.
            using (var open = Client.BuildContainer(HostUsers.Anna()))
            using (var c = Client.BuildContainer(HostUsers.Anna(), b =>
            {
                // Each host rule provider refuses the file id it was given.
                b.RegisterInstance(new HostFileAccessRules("f1")).As<IFileAccessRulesProvider>();
                b.RegisterInstance(new HostFileAccessRules("f2")).As<IFileAccessRulesProvider>();
            }))
            {
                var access = c.Resolve<IFileAccessManager>();
                // f1 and f2 are each refused by one provider, and f3 by none. A single refusal is
                // enough to deny access.
                Assert.Equal(new[] { false, false, true }, new[] { "f1", "f2", "f3" }.Select(access.CanAccept));
                // With no rule providers at all, the same user can accept f1.
                Assert.True(open.Resolve<IFileAccessManager>().CanAccept("f1"));
            }
        }

        [Fact]
        public void ImpersonationHoldsForTheCallingThreadOnly()
        {
            var provider = new DefaultCurrentUserProvider { DefaultCurrentUser = HostUsers.Anna() };
            var boris = HostUsers.Boris();
            UserInfo seenThere = null;

            // Impersonation runs on a separate thread. Join makes sure seenThere has been written
            // before the asserts read it.
            var thread = new Thread(() => { provider.Impersonate(boris); seenThere = provider.CurrentUser; });
            thread.Start();
            thread.Join();

            Assert.Same(boris, seenThere);
            // The main thread never impersonated, so it still sees the default user.
            Assert.Same(provider.DefaultCurrentUser, provider.CurrentUser);
        }

        [Fact]
        public void FileTemplateDictionaryAnswersForItsTypeFromTheCallersRepository()
        {
            using (var c = Client.BuildContainer(HostUsers.Anna()))
            {
                // The template is stored under id t1, which the dictionary request below asks for.
                c.Resolve<IRepository<FileTemplate>>().Create("t1", new FileTemplate { RecID = "t1", Title = "Обращение" });

                // Exactly one dictionary collection is registered in the default container.
                var dictionary = Assert.Single(c.Resolve<IDictionaryCollection>());
                var stream = new MemoryStream();
                ((IDictionaryResponse<FileTemplate>)dictionary.GetDictionaryResponse(new Dictionary<string, string> { { "id", "t1" } }, "FileTemplate")).Contents(stream);

                Assert.Contains("\"Title\":\"Обращение\"", Encoding.UTF8.GetString(stream.ToArray()));
                // A request for a different type name gets no response.
                Assert.Null(dictionary.GetDictionaryResponse(new Dictionary<string, string>(), "File"));
                var provider = c.Resolve<IDictionaryProvider>();
                // The provider returns the same dictionary instance for FileTemplate and null for
                // a type it does not serve.
                Assert.Same(dictionary, provider.GetDictionariesByType(typeof(FileTemplate)));
                Assert.Null(provider.GetDictionariesByType(typeof(File)));
            }
        }

        [Fact]
        public void FileTemplateAddsItsComponentsAndTheParticipantsOfKnownTemplatesOnce()
        {
            var anna = HostUsers.Anna();
            var boris = HostUsers.Boris();
            using (var c = Client.BuildContainer(anna, b =>
            {
                // SingleInstance keeps one host component instance, which is why the component
                // looked up by "host-task" below is always the same one.
                b.RegisterType<HostTaskComponent>().As<IFileComponent>().SingleInstance();
                // The host participant template answers for type "host-users" and knows the users
                // anna and boris.
                b.RegisterInstance(new HostParticipantTemplate(anna, boris)).As<IParticipantTemplate>();
            }))
            {
                var file = c.Resolve<File>();
                var template = new FileTemplate();
                template.Components.Add(file.ComponentCollection.GetComponent("host-task").BuildFileTemplateComponent());
                // There are three participant templates: boris alone, then boris and anna, then an
                // unknown type naming anna.
                template.ParticipantTemplates.Add(new ParticipantTemplate { TypeId = "host-users", Data = new[] { boris.RecId } });
                template.ParticipantTemplates.Add(new ParticipantTemplate { TypeId = "host-users", Data = new[] { boris.RecId, anna.RecId } });
                template.ParticipantTemplates.Add(new ParticipantTemplate { TypeId = "unknown", Data = new[] { anna.RecId } });

                template.AddTemplateToFile(file, file.ComponentCollection, c.Resolve<IParticipantTemplateCollection>());

                // One component comes from the single component template, and its data is a
                // HostTask.
                Assert.IsType<HostTask>(Assert.Single(file.GetComponents()).Data);
                // The expected participants are boris then anna, each once. The repeated boris is
                // not added twice, and the unknown type adds nothing.
                Assert.Equal(new[] { boris.RecId, anna.RecId }, file.GetParticipants().Select(x => x.RecId));
            }
        }

        [Fact]
        public void ParticipantTemplateKeptAsXmlKeepsItsData()
        {
            var anna = HostUsers.Anna();
            // Round-tripping through XmlSerializer shows that Data survives serialization; after
            // loading it is read back through its Value.
            var serializer = new XmlSerializer(typeof(ParticipantTemplate));
            var xml = new StringWriter();
            serializer.Serialize(xml, new ParticipantTemplate { TypeId = "host-users", Data = new[] { anna.RecId } });

            var loaded = (ParticipantTemplate)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal(new[] { anna.RecId }, loaded.Data.Value);
        }

        [Fact]
        public void IdsFollowTheirItems()
        {
            var record = new LogRecord(null, new DateTime(2024, 3, 5, 14, 7, 9));
            // The log id has a date folder, a backslash, the time, an underscore and a
            // 36-character GUID. For example, 5 March 2024 14:07:09 gives 2024_03_05\14_07_09_
            // followed by the GUID.
            Assert.Matches(@"^2024_03_05\\14_07_09_[0-9a-f-]{36}$", new DefaultLogRecordIdGenerator().GenerateId(record));
            Assert.Equal("a.txt", new DefaultAttachmentIdGenerator().GenerateId(new Attachment { Name = "a.txt" }));
            // An attachment without a name cannot get an id.
            Assert.Throws<InvalidOperationException>(() => new DefaultAttachmentIdGenerator().GenerateId(new Attachment()));
            // The file identificator is digits, then " - ", then the given user id.
            Assert.Matches(@"^\d+ - u1$", new DefaultFileIdentificatorProvider().GetFileIdentificator("u1", ""));
        }

        [Fact]
        public void SectionsAreShownInOrderAndNotificationsAreKeptNowhereByDefault()
        {
            using (var c = Client.BuildContainer(HostUsers.Anna(), b =>
            {
                // Sections are given orders 2, 1 and 1, registered in that sequence.
                b.RegisterInstance(new DefaultApplicationSection(() => "дела", 2, "Дела")).As<IApplicationSection>();
                b.RegisterInstance(new DefaultApplicationSection(() => "почта", 1, "Почта")).As<IApplicationSection>();
                b.RegisterInstance(new DefaultApplicationSection(() => "задачи", 1, "Задачи")).As<IApplicationSection>();
            }))
            {
                // Sections are sorted by ascending order. The two sections at order 1 keep their
                // registration order.
                Assert.Equal(new[] { "Почта", "Задачи", "Дела" }, c.Resolve<IApplicationSectionCollection>().Sections.Select(x => x.Title));

                var notifications = c.Resolve<INotificationProvider>();
                // The default notification provider keeps nothing it is asked to persist, so the
                // list is empty and the unread count is zero.
                notifications.PersistRange(new[] { new ClientNotification() });
                Assert.Empty(notifications.GetElements());
                Assert.Equal(0, notifications.GetUnreadNotificationsCount());
            }
        }

        [Fact]
        public void SigningGoesThroughTheEnabledProviderOfHighestPriority()
        {
            // The second provider's enabled check reads on, so the test can switch that provider
            // off between two selections.
            var on = true;
            // Priorities are 1, 5 and 9. The one at 9 is always disabled.
            var providers = new[] { new HostSoapCryptoOVProvider("низкий", 1, () => true), new HostSoapCryptoOVProvider("высокий", 5, () => on), new HostSoapCryptoOVProvider("выключен", 9, () => false) };
            using (var c = Client.BuildContainer(HostUsers.Anna(), b => { foreach (var p in providers) b.RegisterInstance(p).As<ISoapCryptoOVProvider>(); }))
            {
                var selector = c.Resolve<SoapCryptoOVProviderSelector>();
                var soap = new XmlDocument();
                soap.LoadXml("<Envelope><Body>запрос</Body></Envelope>");

                // The provider at 9 is disabled, so the provider at 5 signs, and its name ends up
                // in the signer attribute.
                selector.GetProvider().SignSoapOV(soap, MR.MR255);
                on = false;
                // With the provider at 5 now off as well, only the one at 1 remains enabled.
                var fallback = selector.GetProvider();

                Assert.Equal("высокий", soap.SelectSingleNode("/Envelope/Signature/@signer").Value);
                Assert.Equal("низкий", ((HostSoapCryptoOVProvider)fallback).Name);
                // Each provider counts two updates, one per GetProvider call. So every selection
                // refreshes all providers, the disabled ones included.
                Assert.All(providers, p => Assert.Equal(2, p.Updates));
            }
        }

        [Fact]
        public void WithNoEnabledProviderSigningAsksForTheSettings()
        {
            // The selector is built directly, with only a disabled provider.
            var provider = new SoapCryptoOVProviderSelector(new[] { new HostSoapCryptoOVProvider("выключен", 9, () => false) }).GetProvider();

            // With nothing enabled, the selector returns the empty provider, and signing with it
            // throws a plain Exception whose message tells the user to set the signing parameters
            // in the settings menu.
            Assert.IsType<EmptySoapCryptoOVProvider>(provider);
            var error = Assert.Throws<Exception>(() => provider.SignSoapOV(new XmlDocument(), MR.MR244));
            Assert.Equal("Установите параметры подписи в меню \"Настройки\"", error.Message);
        }
    }
}
