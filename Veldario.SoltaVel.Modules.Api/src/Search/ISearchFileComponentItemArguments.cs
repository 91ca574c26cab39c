namespace Veldario.SoltaVel.Modules.Api.Search
{
    /// <summary>
    /// Arguments of a search over component items.
    /// </summary>
    public interface ISearchFileComponentItemArguments : ISearchArguments
    {
        string Text { get; set; }
    }
}
