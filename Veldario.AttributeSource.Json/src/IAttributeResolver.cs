/*
 * Maps types to the string keys written to JSON for attribute values and for collections, and maps
 * keys back to types.
 */
namespace Veldario.AttributeSource.Json
{
    using System;

    public interface IAttributeResolver
    {
        string GetAttributeKey(Type type);

        Type GetAttributeType(string key);

        string GetCollectionKey(Type type);

        Type GetCollectionType(string key);
    }
}
