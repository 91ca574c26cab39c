namespace Veldario.SoltaVel.Modules.Api.Search
{
    /// <summary>
    /// Arguments of a search: the page to return.
    /// </summary>
    public interface ISearchArguments
    {
        int Skip { get; set; }

        int Take { get; set; }
    }
}
