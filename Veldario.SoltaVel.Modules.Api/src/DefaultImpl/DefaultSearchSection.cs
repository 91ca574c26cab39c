/*
 * Describes a search section and answers full-text queries for it. SearchSectionParameters bundles
 * order, title and icon, and the icon defaults to "IconDocument". MatchAll packs the query and its
 * paging into FullTextSearchArguments, asks the provider to build a query factory from a fixed
 * prefix-match expression, and then has the provider run that factory. The details and preview
 * view models both come from the same optional factory, which returns the item itself by default.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    /// <summary>
    /// Immutable once constructed; DefaultSearchSection copies its three values out at
    /// construction.
    /// </summary>
    public class SearchSectionParameters
    {
        private readonly string icon;
        private readonly double order;
        private readonly string title;

        public SearchSectionParameters(double order, string title, string icon = "IconDocument")
        {
            this.order = order;
            this.title = title;
            this.icon = icon;
        }

        public string Icon
        {
            get { return this.icon; }
        }

        public double Order
        {
            get { return this.order; }
        }

        public string Title
        {
            get { return this.title; }
        }
    }

    public class DefaultSearchSection<T> : ISearchSection
    {
        private readonly Expression<Func<FullTextSearchArguments, FullTextSearchDocument, bool>> matchExpression;
        private readonly string iconKey;
        private readonly double order;
        private readonly ISearchProvider<T, FullTextSearchArguments, FullTextSearchDocument> searchProvider;
        private readonly string title;
        private readonly Func<object, object> viewModelFactory;

        public DefaultSearchSection(ISearchProvider<T, FullTextSearchArguments, FullTextSearchDocument> searchProvider,
            SearchSectionParameters parameters, Func<object, object> viewModelFactory = null)
        {
            // Kept as an expression tree rather than a compiled delegate so the provider receives
            // its structure; it matches documents whose Words start with the search string, e.g.
            // Words "contract" matches query "contr".
            this.matchExpression = ((a, d) => d.Words.StartsWith(a.SearchString));
            // A null factory becomes the identity, so both view model methods then return the item
            // unchanged.
            this.viewModelFactory = viewModelFactory ?? (x => x);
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
            // A null item returns null without calling the factory, so a custom factory never sees
            // null.
            if (item == null)
                return null;
            return this.viewModelFactory(item);
        }

        public object GetPreviewViewModel(object item)
        {
            if (item == null)
                return null;
            return this.viewModelFactory(item);
        }

        public IEnumerable MatchAll(string query, int skip, int take)
        {
            // Skip and take pass through unchanged; skip 20 with take 10 asks for the third page
            // of ten.
            var args = new FullTextSearchArguments { SearchString = query, Skip = skip, Take = take };
            var queryFactory = this.searchProvider.GetQueryFactory(this.matchExpression);
            return this.searchProvider.MatchAll(args, queryFactory);
        }
    }
}
