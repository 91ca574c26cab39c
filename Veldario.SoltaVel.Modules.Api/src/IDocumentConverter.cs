/*
 * Converter contracts for search: one side exposes the entity index, and the combined interface
 * turns a TEntity into a TDocument that must implement ISearchDocument.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDocumentConverterFrom<TEntity>
    {
        IIndex<TEntity> Index { get; }
        
    }
    public interface IDocumentConverter<TEntity, TDocument> : IDocumentConverterFrom<TEntity>, IDocumentConverterTo<TDocument>, IDocumentConverter
        where TDocument : ISearchDocument 
    {
        TDocument Convert(TEntity source);
    }
}
