using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// The known dictionaries.
    /// </summary>
    public interface IDictionaryCollection : IEnumerable<IDictionaryDescription>
    {
    }
}
