/*
 * Extends the base item converter so that items with attributes also read and write an
 * "Attributes" property, while any other property name falls through to the base RecId, FileId and
 * CreateDate handling.
 */
using Veldario.AttributeSource.Json;
using Newtonsoft.Json;
using System;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Adds an Attributes object to the base fields of items that carry attributes.
    /// </summary>
    public class FileItemWithAttributesJsonConverter : FileItemJsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepts FileItemWithAttributes and every subtype, not just one exact type.
            if (typeof (FileItemWithAttributes).IsAssignableFrom(objectType))
            {
                return true;
            }

            return false;
        }
        protected override bool ReadAttribute(string attributeName, FileItem value, JsonReader reader, JsonSerializer serializer)
        {
            switch (attributeName)
            {
                case "Attributes":
                    // Moves from the property name onto the attributes value before populating it,
                    // then steps on, as the base fields do.
                    reader.Read();
                    ((FileItemWithAttributes) value).Attributes.PopulateViaConverter(reader, serializer);
                    reader.Read();
                    return true;
            }

            // A false result from the base makes ReadJson throw for the unknown property.
            return base.ReadAttribute(attributeName, value, reader, serializer);
        }

        protected override void WriteAttributes(JsonWriter writer, FileItem value, JsonSerializer serializer)
        {
            // Base fields go first, so Attributes is always the last property written.
            base.WriteAttributes(writer, value, serializer);

            writer.WritePropertyName("Attributes");
            // Writes through a new AttributeSourceJsonConverter directly rather than through the
            // serializer.
            new AttributeSourceJsonConverter().WriteJson(writer, ((FileItemWithAttributes)value).Attributes, serializer);
        }
    }
}
