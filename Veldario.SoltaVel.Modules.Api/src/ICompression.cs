/*
 * Pairs Compress and Decompress over whole byte arrays.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface ICompression
    {
        byte[] Compress(byte[] bytes);
        byte[] Decompress(byte[] bytes);
    }
}
