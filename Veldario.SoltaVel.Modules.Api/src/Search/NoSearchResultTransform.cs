/*
 * Identity search-result transform: it returns each search document unchanged, for callers that
 * need a transform whose input and output types are the same.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class NoSearchResultTransform<TDocument> : ISearchResultTransform<TDocument, TDocument> where TDocument : ISearchDocument
    {
        public TDocument Transform(TDocument doc)
        {
            return doc;
        }

        public static readonly NoSearchResultTransform<TDocument> Default = new NoSearchResultTransform<TDocument>();
    }
}
