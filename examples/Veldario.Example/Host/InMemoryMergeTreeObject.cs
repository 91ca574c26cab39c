using System.IO;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.Example.Host
{
    /// <summary>
    /// One side of an entry in the in-memory store's merge tree: a file with its bytes (its id is their SHA-1) or a
    /// folder (its id is the SHA-1 of its children's names and ids), with the login of the side's commit author.
    /// </summary>
    public class InMemoryMergeTreeObject : IMergeTreeObject
    {
        private readonly byte[] bytes;

        public InMemoryMergeTreeObject(string id, string name, string author, byte[] bytes)
        {
            Id = id;
            Name = name;
            Author = author;
            this.bytes = bytes;
        }

        public string Id { get; }
        public string Name { get; }
        public bool IsDirectory => bytes == null;
        public string Author { get; }

        public Stream GetStream() => bytes == null ? null : new MemoryStream(bytes, false);
    }
}
