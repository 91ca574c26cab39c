/*
 * Writes a dictionary response's contents into a caller-supplied stream.
 */
using System.IO;


namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDictionaryResponse<T>
    {
        void Contents(Stream stream);
    }
}
