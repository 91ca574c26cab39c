using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's search index: the documents it was given, removed by record id.
    /// Entities are indexed through the registered document converters of the pair.
    /// </summary>
    public class InMemorySearchIndex<TEntity, TDocument> : IIndexDocument<TEntity, TDocument> where TDocument : ISearchDocument
    {
        private readonly List<TDocument> documents = new List<TDocument>();
        private readonly IEnumerable<IDocumentConverter<TEntity, TDocument>> converters;

        public InMemorySearchIndex(IEnumerable<IDocumentConverter<TEntity, TDocument>> converters = null)
        {
            this.converters = converters ?? Enumerable.Empty<IDocumentConverter<TEntity, TDocument>>();
        }

        public IEnumerable<TDocument> Documents
        {
            get { lock (documents) return documents.ToArray(); }
        }

        /// <summary>Converts each entity to its documents and indexes them.</summary>
        public void Add(IEnumerable<TEntity> entities)
        {
            AddDocuments(entities.SelectMany(e => converters.Select(c => c.Convert(e))).ToList());
        }

        public void AddDocuments(IEnumerable<TDocument> added)
        {
            lock (documents) documents.AddRange(added);
        }

        public void RemoveDocuments(IEnumerable<string> recIds)
        {
            var ids = new HashSet<string>(recIds);
            lock (documents) documents.RemoveAll(x => ids.Contains(x.RecId));
        }
    }
}
