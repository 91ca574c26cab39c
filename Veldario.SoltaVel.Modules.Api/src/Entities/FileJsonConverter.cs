/*
 * Reads and writes a File as a JSON object with RecID, Revision, ModifiedAt, CommonInfo and
 * Folders, where Folders is an object keyed by folder name. Reading only populates an existing
 * File, matching folders by name and skipping unknown ones.
 */
using System;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	public class FileJsonConverter : JsonConverter
	{
		public override bool CanConvert( Type objectType )
		{
			if (objectType == typeof(File))
			{
				return true;
			}
			return false;
		}

		public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
		{
			var file = existingValue as File;
			// Deserialization never constructs a File; a null or non-File existing value throws
			// NotSupportedException.
			if (file == null) throw new NotSupportedException();
			if (reader.TokenType != JsonToken.StartObject) throw new JsonReaderException();
			reader.Read();
			while (reader.TokenType != JsonToken.EndObject)
			{
				if (reader.TokenType != JsonToken.PropertyName) throw new JsonReaderException();
				var propertyName = reader.Value.ToString();
				switch (propertyName)
				{
					case "RecID":
						// Each case steps onto the value, reads it, then steps onto the next
						// property name or the closing brace.
						reader.Read();
						file.RecID = serializer.Deserialize<string>(reader);
						reader.Read();
						break;
					case "Revision":
						reader.Read();
						file.Revision = serializer.Deserialize<string>(reader);
						reader.Read();
						break;
					case "ModifiedAt":
						reader.Read();
						file.ModifiedAt = serializer.Deserialize<DateTime>(reader);
						reader.Read();
						break;
					case "CommonInfo":
						reader.Read();
						JsonSerializerExt.PopulateViaConverter(file.CommonInfo, reader, serializer);
						// Clears the changed flag after populating so the loaded metadata counts
						// as unchanged.
						file.CommonInfoChanged = false;
						reader.Read();
						break;
					case "Folders":
						reader.Read();
						ReadFolders(reader, file, serializer);
						reader.Read();
						break;
					default:
						// Any property name not listed above makes the whole read fail.
						throw new JsonReaderException();
				}
			}
			// Consumes the File object's closing brace so the caller's reader is positioned after
			// it.
			reader.Read();
			return file;
		}

		public  override void  WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			var file = value as File;
			if (file == null)
			{
				// Non-File values, including null, are written as JSON null.
				writer.WriteNull();
				return;
			}
			writer.WriteStartObject();
			writer.WritePropertyName("RecID");
			writer.WriteValue(file.RecID);
			writer.WritePropertyName("Revision");
			writer.WriteValue(file.Revision);
			writer.WritePropertyName("ModifiedAt");
			writer.WriteValue(file.ModifiedAt);
			writer.WritePropertyName("CommonInfo");
			serializer.Serialize(writer, file.CommonInfo);
			writer.WritePropertyName("Folders");
			writer.WriteStartObject();
			foreach (FileItemsCollection fileItemsCollection in file.Folders)
			{
				writer.WritePropertyName(fileItemsCollection.FolderName);
				serializer.Serialize(writer, fileItemsCollection);
			}
			writer.WriteEndObject();
			writer.WriteEndObject();
		}

		private File ReadFolders(JsonReader reader, File file, JsonSerializer serializer)
		{
			if (reader.TokenType != JsonToken.StartObject) throw new JsonReaderException();
			reader.Read();
			while (reader.TokenType != JsonToken.EndObject)
			{
				if (reader.TokenType != JsonToken.PropertyName) throw new JsonReaderException();
				var propertyName = reader.Value.ToString();
				var folder = file.Folders.Get(propertyName);
				if (folder != null)
				{
					reader.Read();
					JsonSerializerExt.PopulateViaConverter(folder, reader, serializer);
					reader.Read();
				}
				else
				{
					reader.Read();
					// A folder this file does not define is read as an array and discarded,
					// keeping the reader in step.
					serializer.Deserialize<object[]>(reader);
					reader.Read();
				}
			}
			return file;
		}
	}
}
