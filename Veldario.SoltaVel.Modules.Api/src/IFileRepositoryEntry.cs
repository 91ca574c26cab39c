/*
 * Metadata for one repository entry: version id, last write time, name, and size as an int.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileRepositoryEntry
    {
        string VersionId { get; }
        DateTime LastWriteTime { get; }
        string Name { get; }
        int Size { get; }
    }
}
