/*
 * Lists the kinds of change reported for one file repository entry.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public enum FileRepositoryEntryChange
    {
        Created,
        Updated,
        Deleted,
        Unmodified
    }
}
