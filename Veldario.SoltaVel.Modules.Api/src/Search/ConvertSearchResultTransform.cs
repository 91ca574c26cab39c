/*
 * Turns a search document into the entity with Convert.ChangeType. That returns the document
 * itself when it already is TEntity and otherwise needs IConvertible. Default is a shared
 * instance.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class ConvertSearchResultTransform<TDocument, TEntity> : ISearchResultTransform<TDocument, TEntity>
        where TDocument : ISearchDocument
    {
        public static readonly ConvertSearchResultTransform<TDocument, TEntity> Default = 
            new ConvertSearchResultTransform<TDocument, TEntity>();

        public TEntity Transform(TDocument doc)
        {
            return (TEntity)Convert.ChangeType(doc, typeof (TEntity));
        }
    }
}
