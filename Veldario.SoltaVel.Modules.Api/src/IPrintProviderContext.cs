using System.IO;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// What a print provider prints.
    /// </summary>
    public interface IPrintProviderContext
    {
        string GetFileName();

        Stream GetStream();

        string GetPath();
    }
}
