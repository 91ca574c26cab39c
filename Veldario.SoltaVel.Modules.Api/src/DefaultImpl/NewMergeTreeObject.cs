/*
 * A file object for the merge tree, built from a name and an in-memory byte array. It is never a
 * directory and its Id is left unset.
 */
using System.IO;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class NewMergeTreeObject : IMergeTreeObject
    {
        private readonly byte[] data;

        public NewMergeTreeObject(string name, byte[] data)
        {
            this.data = data;
            Name = name;
        }

        public string Id { get; private set; }

        public bool IsDirectory
        {
            get { return false; }
        }

        public Stream GetStream()
        {
            // Each call returns a new stream over the same array, so callers can read it
            // independently.
            return new MemoryStream(data);
        }

        public string Name { get; private set; }

        public string Author { get; set; }
    }
}
