/*
 * Registers the module's default services with Autofac, most as shared single instances, and adds
 * a factory that builds a typed PdfXmlDocument<T> from a value supplied at resolve time. Load adds
 * its registrations unconditionally. BuildDefaultsConfiguration works differently: it inspects a
 * container that has already been built and adds fallbacks to a separate builder only for the
 * services that container lacks. This means a container must be built before the fallbacks can be
 * chosen.
 */
using System;
using System.Net;
using Autofac;
using Autofac.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Model;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Http;
using Veldario.SoltaVel.Modules.Api.Merge;
using Veldario.SoltaVel.Modules.Api.Search;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultAutofacModule : Module
    {
        /// <summary>
        /// Adds the unconditional defaults. A type registered under several services with
        /// SingleInstance is one shared object across all of those services.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<DefaultConfigurator>().As<IConfigurator>().SingleInstance();
            builder.RegisterType<DefaultOneTimeJobPerformer>().As<IService>().AsSelf().SingleInstance();
            // This type is exposed only under its concrete class, so nothing can resolve it
            // through an interface.
            builder.RegisterType<DefaultDeleteComponentCommand>().As<DefaultDeleteComponentCommand>().SingleInstance();
            builder.RegisterType<DefaulCookieContainer>().As<IThreadSafeCookieContainer>().SingleInstance();
            builder.RegisterType<DefaultWebClient>().As<IThreadSafeWebClient>().SingleInstance();            
            builder.RegisterGeneric(typeof(DefaultApplicationConfigProvider<>)).As(typeof(IApplicationConfigProvider<>)).SingleInstance();            

            builder.RegisterType<DefaultLogRecordIdGenerator>().As<IIdGenerator<LogRecord>>().SingleInstance();
            builder.RegisterType<DefaultAttachmentIdGenerator>().As<IIdGenerator<Attachment>>().SingleInstance();

            builder.RegisterGeneric(typeof(DefaultRepositoryOptions<>)).As(typeof (IRepositoryOptions<>)).SingleInstance();
            // The instance is created here, once. It is registered after the open generic, so
            // IRepositoryOptions<File> resolves to options with history turned off. Every other T
            // still gets a DefaultRepositoryOptions<T> from the generic registration.
            builder.RegisterInstance(new DefaultRepositoryOptions<File>() {IsHistoryEnabled = false}).As<IRepositoryOptions<File>>().SingleInstance();

            builder.RegisterType<DefaultFileComponentCollection>().As<IFileComponentCollection>().SingleInstance();
            builder.RegisterType<DefaultGzipCompression>().As<IGzipCompression>().SingleInstance();
            builder.RegisterType<DefaultFileFolderCollection>().As<IFileFolderCollection>().SingleInstance();            
            builder.RegisterType<DefaultPreviewBuilder>().As<IPreviewBuilder>().SingleInstance();
            // No lifetime is given, so Autofac creates a new instance on each resolve. The same
            // holds for every other registration here without SingleInstance.
            builder.RegisterType<AttachmentPrintProviderContext>();
            builder.RegisterType<Crypto.SoapCryptoOVProviderSelector>().SingleInstance();
            builder.RegisterType<DefaultNotificationProvider>().As<Notifications.INotificationProvider>().SingleInstance();
            
            // One shared DefaultFileBuilder fills four roles. PushJobPerformer also registers as
            // IOneTimeJobPerformer, so resolving a collection of that service returns both, and
            // resolving a single one returns the one registered last.
            builder.RegisterType<DefaultFileBuilder>().As<IFileBuilder>().As<IFileRepositoryFileUpdateSubscriber>().As<IOneTimeJobPerformer>().As<IMergeConflictResolver>().SingleInstance();
            builder.RegisterType<Jobs.PushJobPerformer>().As<IOneTimeJobPerformer>().SingleInstance();
            builder.RegisterType<Messaging.SendMessageTask>();
            builder.RegisterType<DefaultFileCommitQueue>().As<IFileCommitQueue>().SingleInstance();
            
            builder.RegisterType<DefaultApplicationSectionCollection>().As<IApplicationSectionCollection>().SingleInstance();
            
            builder.RegisterGeneric(typeof (GuidIdGenerator<>)).As(typeof (IIdGenerator<>)).SingleInstance();

            // The settings receive the contract resolver registered on the next line. A single
            // settings object is shared, so any change to it affects every consumer.
            builder.RegisterType<DefaultJsonSerializerSettings>().As<JsonSerializerSettings>().SingleInstance();
            builder.RegisterType<AutofacContractResolver>().As<IContractResolver>().SingleInstance();
            builder.RegisterType<AutofacAttributeResolver>().As<IAttributeResolver>().SingleInstance();
            
            builder.RegisterType<DefaultModificationTypeCollection>().As<IModificationTypeCollection>().SingleInstance();            
            builder.RegisterType<UserViewModel>();
            builder.RegisterType<Services.TaskLogicService>().SingleInstance();
            builder.RegisterGeneric(typeof (DefaultSearchResultTransform<,>)).As(typeof (ISearchResultTransform<,>)).SingleInstance();
            builder.RegisterType<TaskSearchResultTransform>().As<ISearchResultTransform<TaskSearchDocument, ComponentElementViewModelBase>>().SingleInstance();
            builder.RegisterDocumentConverter<FileRevisionDocumentConverter, File, FileRevisionDocument>();
            builder.RegisterType<DefaultParticipantTemplateCollection>().As<IParticipantTemplateCollection>().SingleInstance();                        
            
            builder.RegisterGeneric(typeof (DefaultDataSerializer<>)).As(typeof (IDataSerializer<>)).SingleInstance();
            
            // Each resolve creates a new document. ExternallyOwned means the container never
            // disposes it, so the caller must dispose it.
            builder.RegisterGeneric(typeof (PdfXmlDocument<>)).As(typeof (PdfXmlDocument<>)).InstancePerDependency().ExternallyOwned();
            builder.RegisterType<HistoricalFileBuilder>();
            // Lets callers resolve the non-generic PdfXmlDocument and have the element type chosen
            // from the value they pass; see CreatePdfXml.
            builder.Register((context, parameters) => CreatePdfXml(context, parameters)).As<PdfXmlDocument>();

            builder.RegisterType<DefaultDictionaryCollection>().As<IDictionaryCollection>().SingleInstance();
            builder.RegisterType<DefaultFileIdentificatorProvider>().As<IFileIdentificatorProvider>();
        }

        /// <summary>
        /// The body is empty. Only the method's single object parameter, named value, is used:
        /// CreatePdfXml asks a caller's parameter whether it can fill it.
        /// </summary>
        private void PdfXmlValueTarget(object value)
        {            
        }

        /// <summary>
        /// Only the first parameter is considered, and First throws if there are none. Returns null
        /// when that parameter cannot fill an object argument named value. Example: a
        /// NamedParameter("value", order) whose runtime type is Order gives
        /// PdfXmlDocument&lt;Order&gt;, resolved with TypedParameter(typeof(Order), order). A null
        /// value fails at GetType.
        /// </summary>
        private PdfXmlDocument CreatePdfXml(IComponentContext context, System.Collections.Generic.IEnumerable<Parameter> parameters)
        {
            System.Func<object> valueProducer;
            Parameter parameter = System.Linq.Enumerable.First(parameters);
            if (!parameter.CanSupplyValue(new Action<object>(PdfXmlValueTarget).Method.GetParameters()[0], context, out valueProducer)) return null;

            var value = valueProducer();
            var type = value.GetType();

            Type pdfXmlDocumentType = typeof(PdfXmlDocument<>).MakeGenericType(type);

            // The TypedParameter fills the constructor argument whose type exactly matches the
            // runtime type of the value.
            return (PdfXmlDocument)context.Resolve(pdfXmlDocumentType, new TypedParameter(type, value));
        }

        /// <summary>
        /// Adds a fallback for each listed service the given container lacks, so a registration the
        /// host made first is kept. The fallbacks take effect only once this builder is applied to
        /// a container.
        /// </summary>
        public static void BuildDefaultsConfiguration(IContainer context, ContainerBuilder builder)
        {
            if (!context.IsRegistered<Func<Uri, WebRequest>>())
            {
                // Registers a factory delegate. Each call to it creates a request through
                // WebRequest.Create, which picks the request class from the URI scheme.
                builder.Register<Func<Uri, WebRequest>>(c => uri => CreateWebRequest(uri));
            }
            if (!context.IsRegistered<IServerDiscovery>())
            {
                // One shared instance serves as the concrete type, as the discovery service and as
                // a job.
                builder.RegisterType<DefaultServerDiscovery>().As<DefaultServerDiscovery>().As<IServerDiscovery>().As<IJob>().SingleInstance();
            }
            // This checks the non-generic IDataSerializer, which is a separate service from the
            // open generic IDataSerializer<> registered in Load.
            if (!context.IsRegistered<IDataSerializer>())
            {
                builder.RegisterType<DefaultDataSerializer>().As<IDataSerializer>().SingleInstance();
            }
            if (!context.IsRegistered<IApplicationUi>())
            {
                builder.RegisterType<DefaultApplicationUi>().As<IApplicationUi>().SingleInstance();
            }
            if (!context.IsRegistered<IFileAccessManager>())
            {
                builder.RegisterType<DefaultFileAccessManager>().As<IFileAccessManager>().SingleInstance();
            }
            if (!context.IsRegistered<IFileChangeNotifier>())
            {
                builder.RegisterType<DefaultFileChangeNotifier>().As<IFileChangeNotifier>().SingleInstance();
            }
            if (!context.IsRegistered<IAttachmentPrintCommand>())
            {
                builder.RegisterType<DefaultAttachmentPrintCommand>().As<IAttachmentPrintCommand>().SingleInstance();
            }
            if (!context.IsRegistered<IPrintCommand>())
            {
                builder.RegisterType<DefaultPrintCommand>().As<IPrintCommand>().SingleInstance();
            }            
        }

        private static WebRequest CreateWebRequest(Uri uri)
        {
            return WebRequest.Create(uri);
        }
    }
}
