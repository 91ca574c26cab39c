using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>
    /// The caller's search engine, in memory: the documents of one (entity, document) pair, kept by RecId in the order
    /// they came. Entities are indexed through the registered document converters of the pair.
    /// </summary>
    public class InMemorySearchIndex<TEntity, TDocument> : IIndexDocument<TEntity, TDocument> where TDocument : ISearchDocument
    {
        private readonly List<TDocument> documents = new List<TDocument>();
        private readonly IEnumerable<IDocumentConverter<TEntity, TDocument>> converters;

        public InMemorySearchIndex(IEnumerable<IDocumentConverter<TEntity, TDocument>> converters)
        {
            this.converters = converters;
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

        /// <summary>A document with a RecId already indexed replaces the old one in its place.</summary>
        public void AddDocuments(IEnumerable<TDocument> added)
        {
            lock (documents)
                foreach (var document in added)
                {
                    var i = documents.FindIndex(d => d.RecId == document.RecId);
                    if (i < 0) documents.Add(document);
                    else documents[i] = document;
                }
        }

        public void RemoveDocuments(IEnumerable<string> recIds)
        {
            var removed = new HashSet<string>(recIds);
            lock (documents) documents.RemoveAll(d => removed.Contains(d.RecId));
        }
    }
}
