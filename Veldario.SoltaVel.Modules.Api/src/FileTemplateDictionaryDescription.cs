/*
 * Describes the file template dictionary to the dictionary infrastructure. Synchronizers,
 * repository synchronizers and responses are not held; each request invokes the injected factory.
 * The untyped interface members forward to the typed ones.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using Veldario.SoltaVel.Modules.Api.UI;
    using System;
    using System.Collections.Generic;
    using System.Xml.XPath;

    public class FileTemplateDictionaryDescription : IDictionaryDescription<FileTemplate>
    {
        private readonly Func<ISynchronizer<FileTemplate>> synchronizerFactory;
        private readonly Func<IRepoSync<FileTemplate>> repoSyncFactory;
        private readonly Func<IDictionary<string, string>, IDictionaryResponse<FileTemplate>> responseFactory;

        public FileTemplateDictionaryDescription(
            Func<ISynchronizer<FileTemplate>> synchronizerFactory,
            Func<IRepoSync<FileTemplate>> repoSyncFactory,
            Func<IDictionary<string, string>, IDictionaryResponse<FileTemplate>> responseFactory)
        {
            this.synchronizerFactory = synchronizerFactory;
            this.repoSyncFactory = repoSyncFactory;
            this.responseFactory = responseFactory;

            // The identifier is the full type name, so it stays fixed for this description class.
            RecId = GetType().FullName;
        }

        public string Name
        {
            // Fixed display name for the dictionary.
            get { return "Справочник шаблонов дел"; }
        }

        public object GetViewModel(object instance)
        {
            throw new NotImplementedException();
        }

        public string RecId { get; private set; }

        public Type Type
        {
            get { return typeof(FileTemplate); }
        }

        public ViewModelBase GetTableViewModel()
        {
            throw new NotImplementedException();
        }

        ISynchronizer IDictionaryDescription.GetSynchronizer()
        {
            return GetSynchronizer();
        }

        IRepoSync IDictionaryDescription.GetRepoSync()
        {
            return GetRepoSync();
        }

        public XPathDocument XmlToPdfXsltTransformation { get; private set; }

        object IDictionaryDescription.GetDictionaryResponse(IDictionary<string, string> queries, string typeName)
        {
            return GetDictionaryResponse(queries, typeName);
        }

        /// <summary>
        /// Matches typeName against the simple name "FileTemplate", not the full name. Any other
        /// name returns null, so callers can ask each description in turn.
        /// </summary>
        public IDictionaryResponse<FileTemplate> GetDictionaryResponse(IDictionary<string, string> queries, string typeName)
        {
            if (Type.Name == typeName)
                return responseFactory.Invoke(queries);
            return null;
        }

        public ISynchronizer<FileTemplate> GetSynchronizer()
        {
            return synchronizerFactory.Invoke();
        }

        public IRepoSync<FileTemplate> GetRepoSync()
        {
            return repoSyncFactory.Invoke();
        }
    }
}
