using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Creates the identifier of an item of type T.
    /// </summary>
    public interface IIdGenerator<T>
    {
        String GenerateId(T item);
    }
}
