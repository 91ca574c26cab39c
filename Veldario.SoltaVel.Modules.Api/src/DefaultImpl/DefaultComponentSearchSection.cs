/*
 * A search section that sends text queries to an injected search provider over component elements.
 * Title, icon and order are copied from SearchSectionParameters at construction. MatchAll builds a
 * prefix-match predicate on each document's Words, fills a new arguments object with paging and
 * text, and returns whatever the provider matches. The details and preview view models are the
 * found item itself.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultComponentSearchSection<TArgs, TDoc> : ISearchSection
        where TArgs : ISearchArguments, ISearchFileComponentItemArguments
        where TDoc : ISearchDocument, ISearchFileComponentItemDocument
    {
        private readonly string iconKey;
        private readonly double order;
        private readonly ISearchProvider<ComponentElementViewModelBase, TArgs, TDoc> searchProvider;
        private readonly string title;

        public DefaultComponentSearchSection(ISearchProvider<ComponentElementViewModelBase, TArgs, TDoc> searchProvider,
            SearchSectionParameters parameters)
        {
            this.searchProvider = searchProvider;
            this.order = parameters.Order;
            this.title = parameters.Title;
            this.iconKey = parameters.Icon;
        }

        public string IconKey
        {
            get { return this.iconKey; }
        }

        public double Order
        {
            get { return this.order; }
        }

        public string Title
        {
            get { return this.title; }
        }

        public object GetDetailsViewModel(object item)
        {
            return item;
        }

        public object GetPreviewViewModel(object item)
        {
            return item;
        }
        
        public IEnumerable MatchAll(string query, int skip, int take)
        {
            // The casts reach Words and Text through the interfaces that TArgs and TDoc are
            // constrained to implement. A document matches when its Words begin with the query
            // text.
            var queryFactory =
                searchProvider.GetQueryFactory(
                    (a, d) => ((ISearchFileComponentItemDocument)d).Words.StartsWith(((ISearchFileComponentItemArguments)a).Text));

            // TArgs must have a public parameterless constructor, or this call throws.
            var args = Activator.CreateInstance<TArgs>();
            args.Take = take;
            args.Skip = skip;
            args.Text = query;

            return this.searchProvider
                .MatchAll(args, queryFactory);
        }
    }
}
