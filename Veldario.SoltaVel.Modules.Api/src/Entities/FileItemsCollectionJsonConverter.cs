/*
 * Serializes file item collections as a JSON array of one-property objects, each named by an
 * item's RecId and holding the item, for example [{"a1":{...}}]. Reading rebuilds items from that
 * shape and marks them Unchanged.
 */
using System;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	public class FileItemsCollectionJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			if (typeof(FileItemsCollection).IsAssignableFrom(objectType))
			{
				return true;
			}
			return false;
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var collection = (FileItemsCollection)existingValue;
			// Reuses and clears an existing collection when given one; otherwise creates an
			// instance of the requested type.
			if (collection == null) collection = (FileItemsCollection)Activator.CreateInstance(objectType);
			else collection.Clear();
			if (reader.TokenType != JsonToken.StartArray) throw new JsonReaderException();
			reader.Read();
			while (reader.TokenType != JsonToken.EndArray)
			{
				if (reader.TokenType != JsonToken.StartObject) throw new JsonReaderException();
				reader.Read();
				if (reader.TokenType != JsonToken.PropertyName) throw new JsonReaderException();
				var id = reader.Value.ToString();
				reader.Read();
				var item = collection.CreateItem();
				item.RecId = id;
				collection.Add(item);
				JsonSerializerExt.PopulateViaConverter(item, reader, serializer);
				item.ItemState = FileItemValueState.Unchanged;
				// The first check moves past the item object's closing brace if populating left
				// the reader there; the second moves past the wrapping object's brace, leaving the
				// reader on the next element or the array end.
				if (reader.TokenType == JsonToken.EndObject) reader.Read();
				if (reader.TokenType == JsonToken.EndObject) reader.Read();
			}
			return collection;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var fileItems = (FileItemsCollection)value;
			writer.WriteStartArray();
			foreach (FileItem fileItem in fileItems)
			{
				// Writing also marks each item Unchanged as a side effect.
				fileItem.ItemState = FileItemValueState.Unchanged;
				writer.WriteStartObject();
				writer.WritePropertyName(fileItem.RecId);
				serializer.Serialize(writer, fileItem);
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}
	}
}
