/*
 * Pairs an entry id and a version id with the kind of change.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileRepositoryEntryChange
    {
        FileRepositoryEntryChange Change { get; }
        string EntryId { get; }
        string VersionId { get; }
    }
}
