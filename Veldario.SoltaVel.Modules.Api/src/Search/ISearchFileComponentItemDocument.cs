namespace Veldario.SoltaVel.Modules.Api.Search
{
    /// <summary>
    /// A search document of a component item.
    /// </summary>
    public interface ISearchFileComponentItemDocument : ISearchDocument
    {
        string Words { get; }
    }
}
