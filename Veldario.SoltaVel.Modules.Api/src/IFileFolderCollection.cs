using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// The folders a case file is made of.
    /// </summary>
    public interface IFileFolderCollection : IEnumerable<IFileFolder>
    {
    }
}
