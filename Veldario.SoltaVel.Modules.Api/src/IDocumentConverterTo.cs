using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Target side of a document converter.
    /// </summary>
    public interface IDocumentConverterTo<TDocument> where TDocument : ISearchDocument
    {
    }
}
