/*
 * Autocomplete view model contract: a query, a single or multiple selection, and ForceUpdate to
 * refresh on demand.
 */
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IAutocompleteViewModel
    {
        bool AddSelectedItemIntoResults { get; set; }
        bool Multiselect { get; set; }

        string Query { get; set; }

        object SelectedItem { get; set; }

        void ForceUpdate();
    }
}
