using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A search index that stores documents of type TDocument.
    /// </summary>
    public interface IIndexDocument<TEntity, TDocument> : IIndex<TEntity> where TDocument : ISearchDocument
    {
        void AddDocuments(IEnumerable<TDocument> documents);

        void RemoveDocuments(IEnumerable<string> recIds);
    }
}
