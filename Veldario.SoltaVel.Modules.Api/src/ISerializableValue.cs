using Veldario.AttributeSource.Json;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A value stored under a key and written through the attribute resolver.
    /// </summary>
    public interface ISerializableValue
    {
        IAttributeResolver AttributeResolver { get; }

        string Key { get; }

        object Value { get; set; }
    }
}
