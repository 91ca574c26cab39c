/*
 * Extension overloads that build a filter through the search provider and then set its search
 * arguments in one call; one takes a ready query factory, the other first has the provider turn a
 * predicate over arguments and document into a query factory.
 */
using System;
using System.Linq.Expressions;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public static class SearchProviderExt
    {
        public static IFilter<T,TArgs> BuildFilter<T,TArgs,TDoc>(this ISearchProvider<T,TArgs,TDoc> provider, string title, string icon, IQueryFactory<TArgs,TDoc> queryFactory, TArgs args = default(TArgs)) where TArgs: ISearchArguments where TDoc: ISearchDocument
        {
            var filter = provider.BuildFilter(title, icon, queryFactory);
            // When args is omitted it is default(TArgs), and that default still overwrites
            // whatever arguments the provider put on the filter.
            filter.Arguments = args;
            return filter;
        }

        public static IFilter<T, TArgs> BuildFilter<T, TArgs, TDoc>(this ISearchProvider<T, TArgs, TDoc> provider, string title, string icon, Expression<Func<TArgs, TDoc, bool>> func, TArgs args = default(TArgs))
            where TArgs : ISearchArguments where TDoc : ISearchDocument
        {
            var filter = provider.BuildFilter(title, icon, provider.GetQueryFactory(func));
            filter.Arguments = args;
            return filter;
        }
    }
}
