/*
 * Serializes objects to bytes and back, with the Type passed explicitly.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDataSerializer
    {
        byte[] SerializeObject(object instance, Type type);

        object DeserializeObject(byte[] bytes, Type type);
    }
}
