/*
 * Compiles a match expression once and answers whether one document matches one argument set; the
 * in-memory search provider filters its index with it.
 */
using System;
using System.Linq.Expressions;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>The caller's search engine, in memory: the query is the compiled match expression.</summary>
    public class InMemoryQueryFactory<TArgs, TDocument> : IQueryFactory<TArgs, TDocument>
        where TArgs : ISearchArguments where TDocument : ISearchDocument
    {
        private readonly Func<TArgs, TDocument, bool> match;

        public InMemoryQueryFactory(Expression<Func<TArgs, TDocument, bool>> expression)
        {
            // Compiling here, once per factory, keeps each Matches call a plain delegate call.
            match = expression.Compile();
        }

        public bool Matches(TArgs args, TDocument document)
        {
            return match(args, document);
        }
    }
}
