/*
 * Reads the wrapped source once and serves every later call from the bytes kept in memory.
 */
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class CachedStreamSource : IStreamSource
    {
        private readonly IStreamSource original;
        private byte[] buffer;

        public CachedStreamSource(IStreamSource original)
        {
            this.original = original;
        }

        public Stream GetStream()
        {
            // The buffer is set only after the copy succeeds, so if the source throws, the next
            // call tries again.
            if (buffer == null)
            {
                var output = new MemoryStream();
                using (var origStream = original.GetStream())
                {
                    origStream.CopyTo(output);
                    buffer = output.ToArray();
                }
            }
            // Each caller gets its own stream with its own position over the shared buffer.
            return new MemoryStream(buffer);
        }
    }
}
