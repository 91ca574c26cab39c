using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's search index: the documents it was given, removed by record id.
    /// </summary>
    public class InMemorySearchIndex<TEntity, TDocument> : IIndexDocument<TEntity, TDocument> where TDocument : ISearchDocument
    {
        private readonly List<TDocument> documents = new List<TDocument>();

        public IEnumerable<TDocument> Documents
        {
            get { lock (documents) return documents.ToArray(); }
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
