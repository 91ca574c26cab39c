/*
 * Serializes values that implement ISerializableValue as a single-property JSON object whose name
 * is the value's Key. It reads them back by asking the instance's AttributeResolver which type
 * that key maps to.
 */
using System;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api
{
    public class AutoPropertyJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var serializableValue = value as ISerializableValue;
            // A missing object, an object that doesn't implement ISerializableValue, or one with a
            // null Value is written as JSON null, so the key is lost on a round trip.
            if (serializableValue == null || serializableValue.Value == null)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteStartObject();

                writer.WritePropertyName(serializableValue.Key);
                serializer.Serialize(writer, serializableValue.Value);

                writer.WriteEndObject();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var workInstance = existingValue as ISerializableValue;
            if (reader.TokenType == JsonToken.Null)
            {
                if (workInstance != null)
                    workInstance.Value = null;
                return workInstance;
            }

            // A new instance needs a public parameterless constructor for
            // Activator.CreateInstance, while an existing instance is filled in place.
            if (workInstance == null)
                workInstance = (ISerializableValue)Activator.CreateInstance(objectType);

            if (reader.TokenType != JsonToken.StartObject) throw new JsonReaderException();
            reader.Read();

            if (reader.TokenType != JsonToken.PropertyName) throw new JsonReaderException();
            var key = reader.Value.ToString();
            reader.Read();

            var valueType = workInstance.AttributeResolver.GetAttributeType(key);
            workInstance.Value = serializer.Deserialize(reader, valueType);

            // Deserialize leaves the reader on the value's last token, so one more Read is needed
            // to reach the closing brace. Any second property makes the EndObject check throw.
            reader.Read();

            if (reader.TokenType != JsonToken.EndObject)
                throw new JsonReaderException();

            return workInstance;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(ISerializableValue).IsAssignableFrom(objectType);
        }
    }
}
