/*
 * Declares a search contract in which an expression over arguments and documents becomes a query
 * factory, and that factory is then handed to the filter, count and match calls with the
 * arguments.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;

	public interface ISearchProvider<TEntity, TArgs, TDocument> where TArgs : ISearchArguments where TDocument : ISearchDocument
	{
		IQueryFactory<TArgs, TDocument> GetQueryFactory(Expression<Func<TArgs, TDocument, bool>> expression);
		IFilter<TEntity, TArgs> BuildFilter(string title, string icon, IQueryFactory<TArgs, TDocument> queryFactory);
		long Count(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory);
		IEnumerable<TEntity> MatchAll(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory);
		/// <summary>
		/// Takes a transform from TDocument to T, so results come back as T rather than as TEntity.
		/// </summary>
		IEnumerable<T> MatchAll<T>(TArgs args, IQueryFactory<TArgs, TDocument> queryFactory, ISearchResultTransform<TDocument, T> transform);
	}
}
