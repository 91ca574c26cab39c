using System;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
	/// <summary>
	/// Wraps a conversion delegate together with a lazily resolved index; the index is created only
	/// on the first read of IndexDocument or Index.
	/// </summary>
	public class DocumentConverter<SOURCE, DOCUMENT> : IDocumentConverter<SOURCE, DOCUMENT> where DOCUMENT : ISearchDocument
	{
		private readonly Func<SOURCE, DOCUMENT> func;
		private readonly Lazy<IIndexDocument<SOURCE, DOCUMENT>> indexDocument;

		public DocumentConverter(Func<SOURCE, DOCUMENT> func, Lazy<IIndexDocument<SOURCE, DOCUMENT>> indexDocument)
		{
			this.func = func;
			this.indexDocument = indexDocument;
		}

		public DOCUMENT Convert(SOURCE source)
		{
			return func(source);
		}

		public override string ToString()
		{
			// Returns the delegate's own string form, so the result names the delegate type rather
			// than the document.
			return func.ToString();
		}

		public IIndexDocument<SOURCE, DOCUMENT> IndexDocument
		{
			get { return indexDocument.Value; }
		}

		/// <summary>
		/// Exposes the same lazily created index through the narrower IIndex&lt;SOURCE&gt; view.
		/// </summary>
		public IIndex<SOURCE> Index
		{
			get { return IndexDocument; }
		}
	}
}
