/*
 * Wraps a given stream through OpenInpuit for input or OpenOutput for output.
 */
using System.IO;


namespace Veldario.SoltaVel.Modules.Api
{
    public interface IGzipCompression
    {
        Stream OpenInpuit(Stream stream);
        Stream OpenOutput(Stream stream);
    }
}
