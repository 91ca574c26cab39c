/*
 * Seven named view kinds, declared as an enum with no behavior attached.
 */
namespace Veldario.TemplateSelector
{
    public enum CommonKeys
    {
        DefaultView,
        ReadOnlyView,
        CreateView,
        EditView,
        TileView,
        TableView,
        TableHead
    }
}
