/*
 * Adapts a delegate to ISearchResultTransform: each Transform call runs the delegate on the
 * document. A null delegate throws only when Transform is called.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class SearchResultTransform<TDocument, TEntity> : ISearchResultTransform<TDocument, TEntity>
        where TDocument : ISearchDocument
    {
        public SearchResultTransform(Func<TDocument, TEntity> func)
        {
            this.func = func;
        }

        private readonly Func<TDocument, TEntity> func;
        
        public TEntity Transform(TDocument doc)
        {
            return func(doc);
        }
    }
}
