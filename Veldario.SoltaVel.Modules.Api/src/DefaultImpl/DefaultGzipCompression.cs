/*
 * Wraps a stream in GZip decompression for reading or GZip compression for writing.
 */
using System.IO;
using System.IO.Compression;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultGzipCompression : IGzipCompression
    {

        public Stream OpenInpuit(Stream stream)
        {
            // A GZipStream made this way closes the wrapped stream when it is disposed.
            return new GZipStream(stream, CompressionMode.Decompress);
        }

        public Stream OpenOutput(Stream stream)
        {
            return new GZipStream(stream, CompressionMode.Compress);
        }
    }
}
