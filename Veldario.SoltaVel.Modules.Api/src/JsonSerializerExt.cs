/*
 * Fills an existing object from JSON. It uses the JsonConverter on the object's contract when that
 * converter accepts the type, and falls back to serializer.Populate otherwise. The string, stream
 * and TextReader overloads each wrap their input and pass it down. The TextReader overload creates
 * the serializer from settings and rejects extra content after the object.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Veldario.SoltaVel.Modules.Api
{
    public static class JsonSerializerExt
    {
        public static void PopulateViaConverter(this object target, JsonReader reader, JsonSerializer serializer)
        {
            var targetType = target.GetType();

            var contract = serializer.ContractResolver.ResolveContract(targetType);

            if (contract != null && contract.Converter != null && contract.Converter.CanConvert(targetType))
            {
                // A fresh reader sits before the first token, while a converter expects to start
                // on one, so the reader is advanced once.
                if (reader.TokenType == JsonToken.None)
                {
                    reader.Read();
                }

                contract.Converter.ReadJson(reader, targetType, target, serializer);
            }
            else
            {
                serializer.Populate(reader, target);
            }
        }

        public static void PopulateViaConverter(this object target, Stream stream, JsonSerializerSettings settings)
        {
            // Reads the stream as UTF-8; disposing the StreamReader also closes the stream.
            using (var streamReader = new StreamReader(stream, Encoding.UTF8))
            {
                PopulateViaConverter(target, streamReader, settings);
            }
        }

        public static void PopulateViaConverter(this object target, TextReader textReader, JsonSerializerSettings settings)
        {
            var serializer = JsonSerializer.Create(settings);
            using (JsonReader jsonReader = new JsonTextReader(textReader))
            {
                PopulateViaConverter(target, jsonReader, serializer);
                // Trailing comments are allowed; any other token after the object throws.
                if (jsonReader.Read() && jsonReader.TokenType != JsonToken.Comment)
                {
                    throw new JsonSerializationException("Additional text found in JSON string after finishing deserializing object.");
                }
            }
        }

        public static void PopulateViaConverter(this object target, string value, JsonSerializerSettings settings)
        {
            using (TextReader reader = new StringReader(value))
            {
                PopulateViaConverter(target, reader, settings);
            }
        }
    }
}
