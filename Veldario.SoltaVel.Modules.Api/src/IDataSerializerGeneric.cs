/*
 * Untyped serializer contract; the generic variant adds a T overload of SerializeObject and hides
 * DeserializeObject with a T-returning version.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDataSerializerGeneric
    {
        byte[] SerializeObject(object instance);

        object DeserializeObject(byte[] bytes);
    }

    public interface IDataSerializer<T> : IDataSerializerGeneric
    {
        byte[] SerializeObject(T instance);

        new T DeserializeObject(byte[] bytes);
    }
}
