using System;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.Example.Host
{
    /// <summary>An entry of the in-memory store; its version id is the SHA-1 of its bytes.</summary>
    public class InMemoryFileRepositoryEntry : IFileRepositoryEntry
    {
        public InMemoryFileRepositoryEntry(string name, byte[] bytes, DateTime lastWriteTime)
        {
            Name = name;
            Size = bytes.Length;
            VersionId = InMemoryFileRepository.VersionIdOf(bytes);
            LastWriteTime = lastWriteTime;
        }

        public string VersionId { get; }
        public DateTime LastWriteTime { get; }
        public string Name { get; }
        public int Size { get; }
    }
}
