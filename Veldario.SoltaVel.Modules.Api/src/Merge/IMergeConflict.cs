using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
    /// <summary>
    /// A file conflict the store met while merging.
    /// </summary>
    public interface IMergeConflict
    {
        string Name { get; }

        string FullName { get; }

        Stream OpenLocalStream();

        Stream OpenOriginStream();

        Stream OpenRemoteStream();

        void TakeMerged(Stream merged);

        void TakeRemote();

        void CreateConflictCopy(string localName, string remoteName);
    }
}
