namespace Veldario.SoltaVel.Modules.Api.Search
{
    /// <summary>
    /// A document of a search index.
    /// </summary>
    public interface ISearchDocument
    {
        string RecId { get; set; }
    }
}
