/*
 * Turns a search hit into its entity by reading the document's RecId from the given repository
 * cache; the result is whatever Read returns for that id.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class DefaultSearchResultTransform<TDocument, TEntity> : ISearchResultTransform<TDocument, TEntity>
        where TDocument : ISearchDocument
    {
        public DefaultSearchResultTransform(IRepositoryCache<TEntity> repository)
        {
            this.repository = repository;
        }

        private readonly IRepositoryCache<TEntity> repository;

        public TEntity Transform(TDocument doc)
        {
            return repository.Read(doc.RecId);
        }
    }
}
