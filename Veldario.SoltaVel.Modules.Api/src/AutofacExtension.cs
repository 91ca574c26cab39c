using System;
using Veldario.SoltaVel.Modules.Api.Search;
using Autofac;

namespace Veldario.SoltaVel.Modules.Api
{
	public static class AutofacExtension
	{
		/// <summary>
		/// Register a method for a specific type document conversion. 
		/// </summary>
		/// <typeparam name="TSource"></typeparam>
		/// <typeparam name="TDocument"></typeparam>
		/// <param name="builder"></param>
		/// <param name="func"></param>
		public static void RegisterDocumentConverter<TSource, TDocument>(this ContainerBuilder builder, Func<TSource, TDocument> func) where TDocument : ISearchDocument
		{
			// The delegate is passed to the converter's constructor by its type, and one shared
			// instance serves all four service interfaces.
			builder.RegisterType<DocumentConverter<TSource, TDocument>>()
				.WithParameter(Autofac.TypedParameter.From(func))
				.As<IDocumentConverter<TSource, TDocument>>()
				.As<IDocumentConverterFrom<TSource>>()
				.As<IDocumentConverterTo<TDocument>>()
				.As<IDocumentConverter>()
				.SingleInstance();
		}

		/// <summary>
		/// Register an instance of a document conversion type.
		/// </summary>
		/// <typeparam name="TDocumentConverter"></typeparam>
		/// <typeparam name="TSource"></typeparam>
		/// <typeparam name="TDocument"></typeparam>
		/// <param name="builder"></param>
		public static void RegisterDocumentConverter<TDocumentConverter, TSource, TDocument>(this ContainerBuilder builder) where TDocumentConverter : IDocumentConverter<TSource, TDocument> where TDocument : ISearchDocument
		{
			// The converter is built by Autofac with its own dependencies; registering the same
			// pair twice makes the later registration the default.
			builder.RegisterType<TDocumentConverter>()
				.As<IDocumentConverter<TSource, TDocument>>()
				.As<IDocumentConverterFrom<TSource>>()
				.As<IDocumentConverterTo<TDocument>>()
				.As<IDocumentConverter>()
				.SingleInstance();
		}
	}
}
