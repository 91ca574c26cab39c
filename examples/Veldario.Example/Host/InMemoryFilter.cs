/*
 * Binds a search provider and query factory under a title and icon. MatchAll and Count read
 * Arguments at call time and forward them to the provider, so changing Arguments between calls
 * changes the results. The non-generic IFilter members route to the typed ones.
 */
using System.Collections;
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>The caller's search engine, in memory: a named query of a provider, run with its current arguments.</summary>
    public class InMemoryFilter<TEntity, TArgs, TDocument> : IFilter<TEntity, TArgs>
        where TArgs : ISearchArguments where TDocument : ISearchDocument
    {
        private readonly ISearchProvider<TEntity, TArgs, TDocument> provider;
        private readonly IQueryFactory<TArgs, TDocument> queryFactory;

        public InMemoryFilter(ISearchProvider<TEntity, TArgs, TDocument> provider, string title, string icon, IQueryFactory<TArgs, TDocument> queryFactory)
        {
            this.provider = provider;
            this.queryFactory = queryFactory;
            Title = title;
            Icon = icon;
        }

        public TArgs Arguments { get; set; }

        ISearchArguments IFilter.Arguments
        {
            get { return Arguments; }
            // Arguments of another type throw InvalidCastException here rather than failing later
            // in the provider.
            set { Arguments = (TArgs)value; }
        }

        public string Icon { get; }

        public string Title { get; }

        public IEnumerable<TEntity> MatchAll()
        {
            return provider.MatchAll(Arguments, queryFactory);
        }

        IEnumerable IFilter.MatchAll()
        {
            return MatchAll();
        }

        /// <summary>
        /// Uses the same arguments and factory as MatchAll, so the count describes the same query.
        /// </summary>
        public long Count()
        {
            return provider.Count(Arguments, queryFactory);
        }
    }
}
