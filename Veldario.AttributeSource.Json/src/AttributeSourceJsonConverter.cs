/*
 * Connects JsonSerializableAttributeSource and its subclasses to Json.NET. Reading expects a JSON
 * object in which each property is one attribute collection, and passes each property to the
 * source's ReadJsonProperty. Writing emits the braces and lets the source write the properties
 * between them. A JSON null maps to a null reference in both directions.
 */
namespace Veldario.AttributeSource.Json
{
    using System;
    using Newtonsoft.Json;

    public class AttributeSourceJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(JsonSerializableAttributeSource).IsAssignableFrom(objectType);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // When Json.NET populates an existing instance, that instance is reused and emptied,
            // and it keeps its resolver and Parent; otherwise a new instance with the default
            // resolver is created.
            JsonSerializableAttributeSource attributeSource = existingValue as JsonSerializableAttributeSource;
            if (attributeSource == null)
            {
                attributeSource = new JsonSerializableAttributeSource();
            }
            attributeSource.Clear();
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonReaderException("Not object");
            }
            // Moves from the opening brace to the first property name, or to the closing brace for
            // {}. Each ReadJsonProperty call leaves the reader on the next property name or on
            // EndObject, so the loop ends with the reader on the object's closing brace.
            if (reader.Read())
            {
                while (reader.TokenType != JsonToken.EndObject)
                {
                    switch (reader.TokenType)
                    {
                        case JsonToken.PropertyName:
                            attributeSource.ReadJsonProperty(reader, serializer);
                            break;
                        default:
                            throw new JsonReaderException($"Неизвестный токен {reader.TokenType}");
                    }
                }
            }

            return attributeSource;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JsonSerializableAttributeSource attributeSource = value as JsonSerializableAttributeSource;
            if (attributeSource == null)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteStartObject();

                attributeSource.WriteJson(writer, serializer);

                writer.WriteEndObject();
            }
        }
    }
}
