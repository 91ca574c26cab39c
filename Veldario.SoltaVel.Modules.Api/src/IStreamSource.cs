using System.IO;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Gives a stream of some content, a new one on each call.
    /// </summary>
    public interface IStreamSource
    {
        Stream GetStream();
    }
}
