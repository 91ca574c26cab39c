namespace Veldario.SoltaVel.Modules.Api.Search
{
    /// <summary>
    /// Builds the search engine query from the arguments.
    /// </summary>
    public interface IQueryFactory<TArgs, TDocument> where TArgs : ISearchArguments where TDocument : ISearchDocument
    {
    }
}
