/*
 * Search arguments that add a free-text query to the paging and sort settings.
 */
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    public class FullTextSearchArguments : SearchArgumentsBase
    {
        public string SearchString { get; set; }
    }
}
