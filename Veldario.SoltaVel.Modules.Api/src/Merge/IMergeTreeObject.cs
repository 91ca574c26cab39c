using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
    /// <summary>
    /// One side (origin, branch or remote) of an entry in a merge tree.
    /// </summary>
    public interface IMergeTreeObject
    {
        string Id { get; }

        string Name { get; }

        bool IsDirectory { get; }

        string Author { get; }

        Stream GetStream();
    }
}
