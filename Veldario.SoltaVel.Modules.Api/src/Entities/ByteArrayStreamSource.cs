/*
 * Serves a fixed byte array as a stream. Each GetStream call returns a new MemoryStream positioned
 * at the start of the same array.
 */
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class ByteArrayStreamSource : IStreamSource
    {
        private readonly byte[] bytes;

        public ByteArrayStreamSource(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] Bytes
        {
            get { return bytes; }
        }

        public Stream GetStream()
        {
            return new MemoryStream(bytes);
        }
    }
}
