/*
 * Reads and writes the Attachment-specific JSON properties on top of the file-item converter it
 * extends. Reading picks a branch from the current property name, and unknown names fall through
 * to the base. Writing emits the base attributes, then eight Attachment properties in a fixed
 * order. Empty items come from the service locator rather than a constructor call.
 */
using CommonServiceLocator;

using Newtonsoft.Json;

using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities.Json
{
    public class AttachmentJsonConverter : FileItemWithAttributesJsonConverter
    {
        public override bool CanConvert(System.Type objectType)
        {
            // An exact type match, so a subclass of Attachment is not claimed by this converter.
            if (objectType == typeof(Attachment))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The switch uses reader.Value, the current property-name token, not attributeName. Each
        /// branch reads from the name to the value, deserializes it into the attachment, then reads
        /// once more to move past the value. Returning true marks the property as consumed.
        /// </summary>
        protected override bool ReadAttribute(string attributeName, FileItem fileItem, JsonReader reader, JsonSerializer serializer)
        {
            switch (reader.Value.ToString())
            {
                case "Author":
                    reader.Read();
                    ((Attachment)fileItem).Author = serializer.Deserialize<UserInfo>(reader);
                    reader.Read();
                    return true;
                case "Description":
                    reader.Read();
                    ((Attachment)fileItem).Description = serializer.Deserialize<string>(reader);
                    reader.Read();
                    return true;
                case "FileSize":
                    reader.Read();
                    ((Attachment)fileItem).FileSize = serializer.Deserialize<long>(reader);
                    reader.Read();
                    return true;
                case "LastWriteTime":
                    reader.Read();
                    ((Attachment)fileItem).LastWriteTime = serializer.Deserialize<System.DateTime>(reader);
                    reader.Read();
                    return true;
                case "Name":
                    reader.Read();
                    ((Attachment)fileItem).Name = serializer.Deserialize<string>(reader);
                    reader.Read();
                    return true;
                case "SignatureCollection":
                    reader.Read();
                    ((Attachment)fileItem).SignatureCollection = serializer.Deserialize<System.Collections.Generic.List<UserInfo>>(reader);
                    reader.Read();
                    return true;
                case "Title":
                    reader.Read();
                    ((Attachment)fileItem).Title = serializer.Deserialize<string>(reader);
                    reader.Read();
                    return true;
                case "Version":
                    reader.Read();
                    ((Attachment)fileItem).Version = serializer.Deserialize<int>(reader);
                    reader.Read();
                    return true;
                default:
                    return base.ReadAttribute(attributeName, fileItem, reader, serializer);
            }
        }

        /// <summary>
        /// Base attributes are written before the Attachment ones. Author and SignatureCollection
        /// go through the serializer so their nested objects are written in full; the other six are
        /// written as plain values. The order matches the names ReadAttribute accepts, but reading
        /// does not depend on that order.
        /// </summary>
        protected override void WriteAttributes(JsonWriter writer, FileItem value, JsonSerializer serializer)
        {
            base.WriteAttributes(writer, value, serializer);
            writer.WritePropertyName("Author");
            serializer.Serialize(writer, ((Attachment)value).Author);
            writer.WritePropertyName("Description");
            writer.WriteValue(((Attachment)value).Description);
            writer.WritePropertyName("FileSize");
            writer.WriteValue(((Attachment)value).FileSize);
            writer.WritePropertyName("LastWriteTime");
            writer.WriteValue(((Attachment)value).LastWriteTime);
            writer.WritePropertyName("Name");
            writer.WriteValue(((Attachment)value).Name);
            writer.WritePropertyName("SignatureCollection");
            serializer.Serialize(writer, ((Attachment)value).SignatureCollection);
            writer.WritePropertyName("Title");
            writer.WriteValue(((Attachment)value).Title);
            writer.WritePropertyName("Version");
            writer.WriteValue(((Attachment)value).Version);
        }

        protected override FileItem CreateItem()
        {
            // The container's registration of Attachment decides how the instance is built and
            // what lifetime it has.
            return ServiceLocator.Current.GetInstance<Attachment>();
        }
    }
}
