/*
 * Base Json.NET converter that reads and writes FileItem objects as a flat JSON object. ReadJson
 * fills the existing value, or a new one from CreateItem, and hands each property name to
 * ReadAttribute. Subclasses extend ReadAttribute for their own fields and fall back to this base
 * for RecId, CreateDate and FileId. WriteJson wraps WriteAttributes in an object, and subclasses
 * call the base first and then append their own fields. After reading, the item is set to
 * Unchanged so a freshly loaded item is not reported as modified.
 */
using System;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public abstract class FileItemJsonConverter : JsonConverter
    {
        

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Reuses the instance Json.NET passes in, so reading can populate an existing item.
            var fileItem = existingValue as FileItem;

            if (fileItem == null)
            {
                // Subclasses must override CreateItem, or reading with no existing value throws
                // NotImplementedException.
                fileItem = CreateItem();
            }

            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonReaderException();
            }

            reader.Read();

            // The loop never advances the reader itself. Each ReadAttribute must leave the reader
            // on the next property name or on the closing EndObject, or the loop does not
            // progress.
            while (reader.TokenType != JsonToken.EndObject)
            {
                if (reader.TokenType != JsonToken.PropertyName)
                {
                    throw new JsonReaderException(reader.Value + " isn't  property name");
                }

                var attr = reader.Value.ToString();

                // An unrecognized property name is an error rather than being skipped.
                if (!ReadAttribute(attr, fileItem, reader, serializer))
                {
                    throw new JsonReaderException("can't read attribute "+attr);
                }

            }

            fileItem.ItemState = FileItemValueState.Unchanged;

            return fileItem;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var fileItem = value as FileItem;

            if (fileItem == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartObject();
            WriteAttributes(writer, fileItem, serializer);
            writer.WriteEndObject();

        }

        protected virtual FileItem CreateItem()
        {
            throw new NotImplementedException(string.Format("Метод создания элемента для типа {0} не реализован",
                GetType()));
        }

        protected virtual bool ReadAttribute(string attributeName, FileItem fileItem, JsonReader reader, JsonSerializer serializer)
        {
            switch (attributeName)
            {
                case "RecId":
                    // The first Read moves from the property name to its value, Deserialize
                    // consumes the value, and the second Read moves on to the next token.
                    reader.Read();
                    fileItem.RecId = serializer.Deserialize<string>(reader);
                    reader.Read();
                    return true;
                case "CreateDate":
                    reader.Read();
                    fileItem.CreateDate = serializer.Deserialize<DateTime>(reader);
                    reader.Read();
                    return true;
                case "FileId":
                    reader.Read();
                    fileItem.FileId = serializer.Deserialize<string>(reader);
                    reader.Read();
                    return true;
            }
            return false;
        }

        protected virtual void WriteAttributes(JsonWriter writer, FileItem value, JsonSerializer serializer)
        {
            writer.WritePropertyName("RecId");
            writer.WriteValue(value.RecId);

            writer.WritePropertyName("FileId");
            writer.WriteValue(value.FileId);

            writer.WritePropertyName("CreateDate");
            serializer.Serialize(writer, value.CreateDate);
        }
    }
}
