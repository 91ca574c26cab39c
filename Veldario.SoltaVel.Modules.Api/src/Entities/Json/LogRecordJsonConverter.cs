/*
 * Json.NET converter for LogRecord items. On write it adds Author, CreatedAt and Modifications
 * after the base FileItem fields. On read it recognizes those three property names and passes
 * every other name to the base converter.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

using System;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities.Json
{
    /// <summary>
    /// Конвертер сериализации записи журнала изменений
    /// </summary>
    public class LogRecordJsonConverter : FileItemJsonConverter
    {
       

        protected override void WriteAttributes(JsonWriter writer, FileItem value, JsonSerializer serializer)
        {
            base.WriteAttributes(writer, value, serializer);
            writer.WritePropertyName("Author");
            serializer.Serialize(writer, ((LogRecord)value).Author);
            
            // CreatedAt is a separate field from the base CreateDate, and both are written.
            writer.WritePropertyName("CreatedAt");
            serializer.Serialize(writer, ((LogRecord)value).CreatedAt);

            writer.WritePropertyName("Modifications");
            serializer.Serialize(writer, ((LogRecord) value).Modifications);
        }

        protected override bool ReadAttribute(string attributeName, FileItem fileItem, JsonReader reader, JsonSerializer serializer)
        {
            if (attributeName == "Author")
            {
                reader.Read();
                ((LogRecord) fileItem).Author = serializer.Deserialize<UserInfo>(reader);
                reader.Read();
                return true;
            }

            if (attributeName == "CreatedAt")
            {
                reader.Read();
                ((LogRecord)fileItem).CreatedAt = serializer.Deserialize<DateTime>(reader);
                reader.Read();
                return true;
            }

            if (attributeName == "Modifications")
            {
                // The existing Modifications list is cleared and then filled in place. Reading
                // into an existing record therefore replaces its entries instead of appending to
                // them.
                reader.Read();
                ((LogRecord) fileItem).Modifications.Clear();
                ((LogRecord) fileItem).Modifications.PopulateViaConverter(reader, serializer);
                reader.Read();
                return true;
            }

            return base.ReadAttribute(attributeName, fileItem, reader, serializer);
        }
        
        /// <summary>
        /// Exact type match only, so subclasses of LogRecord are not claimed by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof (LogRecord))
            {
                return true;
            }

            return false;
        }
    }
}
