/*
 * Each query scans a copy of the index's documents, keeps those the compiled expression accepts,
 * and then either counts them or pages and transforms them. Both the index and the query factory
 * must be the in-memory classes, because each is cast to its concrete type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>
    /// The caller's search engine, in memory: filters the index's documents by the query, pages them by Skip and Take
    /// and turns the hits into entities through the registered result transform.
    /// </summary>
    public class InMemorySearchProvider<TEntity, TArgs, TDocument> : ISearchProvider<TEntity, TArgs, TDocument>
        where TArgs : ISearchArguments where TDocument : ISearchDocument
    {
        private readonly InMemorySearchIndex<TEntity, TDocument> index;
        private readonly ISearchResultTransform<TDocument, TEntity> transform;

        public InMemorySearchProvider(IIndexDocument<TEntity, TDocument> index, ISearchResultTransform<TDocument, TEntity> transform)
        {
            // The cast throws InvalidCastException for any other IIndexDocument, so this provider
            // works only with InMemorySearchIndex.
            this.index = (InMemorySearchIndex<TEntity, TDocument>)index;
            this.transform = transform;
        }

        public IQueryFactory<TArgs, TDocument> GetQueryFactory(Expression<Func<TArgs, TDocument, bool>> expression)
        {
            return new InMemoryQueryFactory<TArgs, TDocument>(expression);
        }

        public IFilter<TEntity, TArgs> BuildFilter(string title, string icon, IQueryFactory<TArgs, TDocument> queryFactory)
        {
            return new InMemoryFilter<TEntity, TArgs, TDocument>(this, title, icon, queryFactory);
        }

        public long Count(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory)
        {
            // Counts every match without applying Skip or Take, so the result is the total number
            // of hits, not the size of one page.
            return Match(args, queryFactory).LongCount();
        }

        public IEnumerable<TEntity> MatchAll(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory)
        {
            return MatchAll(args, queryFactory, transform);
        }

        public IEnumerable<T> MatchAll<T>(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory, ISearchResultTransform<TDocument, T> resultTransform)
        {
            // Paging happens after filtering: with Skip 10 and Take 5, the 11th to 15th matches
            // come back. ToList runs the transform once per hit before returning.
            return Match(args, queryFactory).Skip(args.Skip).Take(args.Take).Select(resultTransform.Transform).ToList();
        }

        private IEnumerable<TDocument> Match(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory)
        {
            var query = (InMemoryQueryFactory<TArgs, TDocument>)queryFactory;
            // Documents returns an array copied under the index lock, so this lazy Where runs over
            // that snapshot and later additions or removals don't affect it.
            return index.Documents.Where(d => query.Matches(args, d));
        }
    }
}
