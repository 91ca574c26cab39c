/*
 * Adapts a plain conversion delegate into a document converter and pairs it with an index that is
 * created lazily, on the first read of IndexDocument or Index.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
	public class DocumentConverter<TSource, TDocument> : IDocumentConverter<TSource, TDocument> where TDocument : ISearchDocument
	{
		private readonly Func<TSource, TDocument> func;
		private readonly Lazy<IIndexDocument<TSource, TDocument>> indexDocument;

		public DocumentConverter(Func<TSource, TDocument> func, Lazy<IIndexDocument<TSource, TDocument>> indexDocument)
		{
			this.func = func;
			this.indexDocument = indexDocument;
		}

		/// <summary>
		/// Calls the delegate directly on every call, with nothing cached between conversions.
		/// </summary>
		public TDocument Convert(TSource source)
		{
			return func(source);
		}

		public override string ToString()
		{
			return func.ToString();
		}

		public IIndexDocument<TSource, TDocument> IndexDocument
		{
			// Reading Value forces the Lazy on first access; later reads return that same
			// instance.
			get { return indexDocument.Value; }
		}

		/// <summary>
		/// Exposes the same lazily created index through the narrower IIndex&lt;TSource&gt; view.
		/// </summary>
		public IIndex<TSource> Index
		{
			get { return IndexDocument; }
		}
	}
}
