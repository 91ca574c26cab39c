/*
 * Json.NET converter for Component items that adds ComponentTypeId and a Data wrapper object to
 * the base FileItem fields. Data is written as an object with one property. That property's name
 * is a type key from DefaultAttributeResolver, or the stored DataKey when Data is a raw JObject.
 * Reading looks the key up again: a known key is deserialized into its type. An unknown key is
 * kept as a generic object and the component is marked read-only. The key is saved in DataKey so
 * it can be written back.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Json;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Veldario.SoltaVel.Modules.Api.Entities.Json
{
    /// <summary>
    /// Конвертер сериализации компонента
    /// </summary>
    public class ComponentJsonConverter : FileItemJsonConverter
    {
        private readonly Veldario.AttributeSource.Json.DefaultAttributeResolver resolver;

        public ComponentJsonConverter()
        {
            resolver = Veldario.AttributeSource.Json.DefaultAttributeResolver.Instance;
        }


        protected override void WriteAttributes(JsonWriter writer, FileItem value, JsonSerializer serializer)
        {
            base.WriteAttributes(writer, value, serializer);

            writer.WritePropertyName("ComponentTypeId");
            
            var component = (Component)value;

            serializer.Serialize(writer, component.ComponentTypeId);
            
            writer.WritePropertyName("Data");
            // The wrapper object is always written, and it stays empty when Data is null.
            writer.WriteStartObject();

            var data = component.Data;

            if (data != null)
            {
                var valueType = data.GetType();

                string valueKey;

                // Json.NET produces a JObject when an object is read as plain object, so the saved
                // DataKey is reused instead of asking the resolver for a type key.
                if (valueType == typeof(JObject))
                {
                    valueKey = component.DataKey;
                }
                else
                {
                    valueKey = resolver.GetAttributeKey(valueType);
                }

                writer.WritePropertyName(valueKey);
                serializer.Serialize(writer, data);
            }

            writer.WriteEndObject();
        }

        protected override bool ReadAttribute(string attributeName, FileItem fileItem, JsonReader reader, JsonSerializer serializer)
        {
            var component = (Component) fileItem;

            if (attributeName == "ComponentTypeId")
            {
                reader.Read();
                component.ComponentTypeId = serializer.Deserialize<string>(reader);
                reader.Read();
                return true;
                 
            }


            if (attributeName == "Data")
            {
                reader.Read();
                // Data must be a JSON object; any other token throws.
                if (reader.TokenType != JsonToken.StartObject) throw new JsonException();
                reader.Read();
                // If the wrapper holds several properties, each one overwrites Data and DataKey,
                // so the last one wins. An empty wrapper leaves Data unchanged.
                while (reader.TokenType != JsonToken.EndObject)
                {
                    if (reader.TokenType != JsonToken.PropertyName) throw new JsonException();

                    component.DataKey = reader.Value.ToString();
                    reader.Read();

                    var valueType = resolver.GetAttributeType(component.DataKey);

                    if (valueType != null)
                    {
                        component.Data = serializer.Deserialize(reader, valueType);
                    }
                    else
                    {
                        // Unknown key: the payload is kept, but the component is marked read-only.
                        component.IsReadOnly = true;
                        component.Data = serializer.Deserialize<object>(reader);
                    }
                    reader.Read();
                }

                // Moves past the wrapper's EndObject, because ReadJson expects the next property
                // name or the outer EndObject.
                reader.Read();
                return true;
                
            }

            return base.ReadAttribute(attributeName, fileItem, reader, serializer);
        }

        /// <summary>
        /// Exact type match only, so subclasses of Component are not claimed by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(Component))
            {
                return true;
            }

            return false;
        }
    }
}
