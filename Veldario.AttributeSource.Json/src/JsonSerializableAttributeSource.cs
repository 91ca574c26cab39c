/*
 * Holds attribute values grouped into one typed list per attribute type, each list with an inherit
 * flag. GetAttributes<T> combines this source's own list with the Parent's when the flag allows.
 * Typed lists are indexed by the type's ToString in map and also kept in attributeLists in
 * creation order. Collections whose JSON key the resolver cannot resolve are kept in unknowns
 * under that key, so they survive a read followed by a write. The Extend, Inherit and Override
 * methods change one list and then raise a Reset CollectionChanged event.
 */
namespace Veldario.AttributeSource.Json
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using Newtonsoft.Json;
    using Veldario.AttributeSource;

    /// <summary>
    /// Аттрибуты 
    /// </summary>
    [JsonConverter(typeof(AttributeSourceJsonConverter))]
    public class JsonSerializableAttributeSource : IAttributeSource, INotifyCollectionChanged, IEquatable<JsonSerializableAttributeSource>
    {
        private readonly IAttributeResolver attributeResolver;
        /// <summary>
        /// Known collections in creation order; WriteJson and ToString walk this list, so output
        /// follows the order in which types were first touched.
        /// </summary>
        private readonly List<JsonSerializableAttributeSourceByType> attributeLists = new List<JsonSerializableAttributeSourceByType>();
        /// <summary>
        /// The same collections as attributeLists, keyed by Type.ToString(); GetAttributes,
        /// EnsureSourceByType and EqualsImpl look up by this key, not by the resolver's collection
        /// key.
        /// </summary>
        private readonly Dictionary<string, JsonSerializableAttributeSourceByType> map = new Dictionary<string, JsonSerializableAttributeSourceByType>();
        /// <summary>
        /// Object-typed lists for JSON collection keys that did not resolve to a type, keyed by the
        /// raw key; GetAttributes never returns them, but they are written back and take part in
        /// equality.
        /// </summary>
        private readonly Dictionary<string, JsonSerializableAttributeSourceByType> unknowns = new Dictionary<string, JsonSerializableAttributeSourceByType>();
        private NotifyCollectionChangedEventHandler _collectionChanged;
        private IAttributeSource _parent;

        public JsonSerializableAttributeSource(IAttributeResolver attributeResolver)
        {
            this.attributeResolver = attributeResolver;
        }

        public JsonSerializableAttributeSource()
            : this(DefaultAttributeResolver.Instance)
        {
        }

        /// <summary>
        /// Empties all three stores but keeps Parent and the resolver, and raises no notification;
        /// the converter calls it before reading into a reused instance.
        /// </summary>
        public void Clear()
        {
            attributeLists.Clear();
            map.Clear();
            unknowns.Clear();
        }

        /// <summary>
        /// Merges rather than replaces: items are appended to any list already held for the same
        /// type or key, and each target list takes the source list's inherit flag. Copying the same
        /// source twice therefore doubles its items.
        /// </summary>
        public void CopyFrom(JsonSerializableAttributeSource attributes)
        {
            foreach (var attributeList in attributes.attributeLists)
            {
                this.EnsureSourceByType(attributeList.Type).CopyFrom(attributeList);
            }
            foreach (var attributeList in attributes.unknowns)
            {
                this.EnsureUnknownByKey(attributeList.Key).CopyFrom(attributeList.Value);
            }
            this.RaiseCollectionChanged();
        }

        public bool Equals(JsonSerializableAttributeSource other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return this.EqualsImpl(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Instances of different runtime classes never compare equal, even when one class
            // derives from the other.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return this.Equals((JsonSerializableAttributeSource)obj);
        }

        /// <summary>
        /// Appends to this source's own list for T and turns its inherit flag on.
        /// GetAttributes&lt;T&gt; then yields the old and new own values, followed by the parent's
        /// values when Parent is set.
        /// </summary>
        public void ExtendAttributes<T>(IEnumerable<T> values)
        {
            var byType = (JsonSerializableAttributeSourceByType<T>)this.EnsureSourceByType(typeof(T));
            byType.ExtendAttributes(values);
            this.RaiseCollectionChanged();
        }

        /// <summary>
        /// With no own list for T, the Parent answers, or an empty array is returned if there is no
        /// Parent. An own list with inherit off, or no Parent, yields only the own values.
        /// Otherwise own values come first, then the parent's, so a list emptied by
        /// InheritAttributes yields just the parent's values.
        /// </summary>
        public IEnumerable<T> GetAttributes<T>()
        {
            JsonSerializableAttributeSourceByType byType;
            if (!this.map.TryGetValue(typeof(T).ToString(), out byType))
            {
                return this.Parent != null ? this.Parent.GetAttributes<T>() : new T[0];
            }
            JsonSerializableAttributeSourceByType<T> my = (JsonSerializableAttributeSourceByType<T>)byType;
            if (!my.Inherit || this.Parent == null)
            {
                return my.GetAttributes();
            }
            return (GetMyAndParent<T>(my));
        }
        /// <summary>
        /// Удаление собственных атрибутов данного типа, используются атрибуты родителей
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void InheritAttributes<T>()
        {
            // Keeps the now-empty list with inherit on, so lookups fall through to the parent
            // while the entry is still written to JSON.
            var byType = (JsonSerializableAttributeSourceByType<T>)this.EnsureSourceByType(typeof(T));
            byType.InheritAttributes();
            this.RaiseCollectionChanged();
        }
        /// <summary>
        /// Установка атрибутов заменяющих атрибуты родителей
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values"></param>
        public void OverrideAttributes<T>(IEnumerable<T> values)
        {
            JsonSerializableAttributeSourceByType<T> byType =
                (JsonSerializableAttributeSourceByType<T>)this.EnsureSourceByType(typeof(T));
            // With inherit off, these values hide the parent's values for T, even when the given
            // sequence is empty.
            byType.OverrideAttributes(values);
            this.RaiseCollectionChanged();
        }

        /// <summary>
        /// Debug text listing only known collections by TypeKey; one collection K holding a and b
        /// gives "{K=[ {a},{b}, ], }".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append('{');
            foreach (var attributeList in attributeLists)
            {
                sb.Append(attributeList.TypeKey);
                sb.Append('=');
                sb.Append("[ ");
                foreach (var attribute in attributeList)
                {
                    sb.Append('{');
                    sb.Append(attribute);
                    sb.Append("},");
                }
                sb.Append(" ], ");
            }
            sb.Append('}');
            return sb.ToString();
        }

        /// <summary>
        /// Writes the properties of the enclosing object, one per collection, each shaped
        /// "collectionKey": { "inherit": bool, "values": [ { "attributeKey": value }, ... ] }. Each
        /// value is wrapped in a one-property object that names its type, so it can be deserialized
        /// as that type again. The converter writes the outer braces.
        /// </summary>
        public void WriteJson(JsonWriter writer, JsonSerializer serializer)
        {
            foreach (var attributeList in attributeLists)
            {
                writer.WritePropertyName(attributeList.Type != null ? attributeResolver.GetCollectionKey(attributeList.Type) : attributeList.TypeKey);

                writer.WriteStartObject();

                writer.WritePropertyName("inherit");
                writer.WriteValue(attributeList.Inherit);
                writer.WritePropertyName("values");
                writer.WriteStartArray();
                foreach (var item in attributeList)
                {
                    writer.WriteStartObject();
                    // Keyed by the item's runtime type rather than T, so a subclass value is read
                    // back as that subclass.
                    writer.WritePropertyName(attributeResolver.GetAttributeKey(item.GetType()));
                    serializer.Serialize(writer, item);
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();

                writer.WriteEndObject();
            }
            // Unknown collections are written under their original key, and each value under the
            // key it was read with, so data for unresolvable types passes through as it was read.
            foreach (var item in unknowns)
            {
                writer.WritePropertyName(item.Key);

                writer.WriteStartObject();

                writer.WritePropertyName("inherit");
                writer.WriteValue(item.Value.Inherit);
                writer.WritePropertyName("values");

                writer.WriteStartArray();
                foreach (UnknownValueContainer value in item.Value)
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName(value.Key);
                    serializer.Serialize(writer, value.Value);
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Called by the converter with the reader on a collection's property name. A key that the
        /// resolver maps to a type fills a typed list; any other key fills an unknown list. Both
        /// paths step onto the collection's opening brace first and finish on the token after its
        /// closing brace.
        /// </summary>
        internal void ReadJsonProperty(JsonReader reader, JsonSerializer serializer)
        {
            string key = reader.Value.ToString();
            Type type;
            if ((null != (type = attributeResolver.GetCollectionType(key))))
            {
                reader.Read();
                this.ReadKnownCollection(reader, serializer, key, type);
            }
            else
            {
                reader.Read();
                this.ReadUnknownCollection(reader, serializer, key);
            }
        }

        /// <summary>
        /// Returns the list for the type, creating it on first use as
        /// JsonSerializableAttributeSourceByType&lt;type&gt; through reflection and registering it
        /// in both map and attributeLists. The generic casts in the public methods depend on this
        /// closed type.
        /// </summary>
        private JsonSerializableAttributeSourceByType EnsureSourceByType(Type type)
        {
            JsonSerializableAttributeSourceByType attributes;
            if (this.map.TryGetValue(type.ToString(), out attributes))
                return attributes;
            attributes = (JsonSerializableAttributeSourceByType)Activator.CreateInstance(typeof(JsonSerializableAttributeSourceByType<>).MakeGenericType(type));
            attributes.Type = type;
            attributes.TypeKey = attributeResolver.GetCollectionKey(type);
            this.map[type.ToString()] = attributes;
            this.attributeLists.Add(attributes);
            return attributes;
        }

        /// <summary>
        /// Like EnsureSourceByType, but the list is object-typed, keyed by the raw JSON key, and
        /// stored only in unknowns.
        /// </summary>
        private JsonSerializableAttributeSourceByType EnsureUnknownByKey(string key)
        {
            JsonSerializableAttributeSourceByType attributes;
            if (this.unknowns.TryGetValue(key, out attributes))
            {
                return attributes;
            }
            attributes = (JsonSerializableAttributeSourceByType)Activator.CreateInstance(typeof(JsonSerializableAttributeSourceByType<>).MakeGenericType(typeof(object)));
            attributes.Type = typeof(object);
            attributes.TypeKey = key;
            this.unknowns[key] = attributes;
            return attributes;
        }

        /// <summary>
        /// Sources are equal when their parents are equal and every known and unknown collection
        /// has a counterpart with the same inherit flag and the same values in the same order;
        /// creation order of the lists does not matter. Equal counts plus a one-way lookup are
        /// enough because keys within each store are distinct.
        /// </summary>
        private bool EqualsImpl(JsonSerializableAttributeSource other)
        {
            if (!Equals(this.Parent, other.Parent))
            {
                return false;
            }
            if (this.attributeLists.Count != other.attributeLists.Count || this.unknowns.Count != other.unknowns.Count)
            {
                return false;
            }
            if (this.attributeLists.Count == 0 && other.attributeLists.Count == 0 && this.unknowns.Count == 0)
            {
                return true;
            }
            JsonSerializableAttributeSourceByType otherList;
            foreach (var attributeList in this.attributeLists)
            {
                if (!other.map.TryGetValue(attributeList.Type.ToString(), out otherList) || !SameValues(attributeList, otherList))
                    return false;
            }
            foreach (var attributeList in this.unknowns)
            {
                if (!other.unknowns.TryGetValue(attributeList.Key, out otherList) || !SameValues(attributeList.Value, otherList))
                    return false;
            }
            return true;
        }

        private static bool SameValues(JsonSerializableAttributeSourceByType list, JsonSerializableAttributeSourceByType other)
        {
            // SequenceEqual calls each item's Equals, so two separately read sources compare equal
            // only if the attribute types have value equality; unknown values use
            // UnknownValueContainer.Equals.
            return list.Inherit == other.Inherit && list.Cast<object>().SequenceEqual(other.Cast<object>());
        }

        private IEnumerable<T> GetMyAndParent<T>(JsonSerializableAttributeSourceByType<T> my)
        {
            foreach (var attribute in my.GetAttributes())
            {
                yield return attribute;
            }
            foreach (var attribute in Parent.GetAttributes<T>())
            {
                yield return attribute;
            }
        }

        /// <summary>
        /// Reads { "inherit": ..., "values": [...] } with the two properties in any order and each
        /// one optional; a missing inherit leaves the current flag, which is true for a new list. A
        /// repeated key appends to the same list. Any other property or token throws.
        /// </summary>
        private void ReadKnownCollection(JsonReader reader, JsonSerializer serializer, string key, Type type)
        {
            if (reader.TokenType != JsonToken.StartObject)
                throw new JsonReaderException();
            reader.Read();

            var collection = this.EnsureSourceByType(type);

            while (reader.TokenType != JsonToken.EndObject)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        if (reader.Value.ToString() == "inherit")
                        {
                            reader.Read();
                            // After Deserialize the reader is on the bool; the Read moves to the
                            // next property name or to the closing brace, as the Read after
                            // ReadValues does from the closing bracket.
                            collection.Inherit = (bool)serializer.Deserialize(reader, typeof(bool));
                            reader.Read();
                        }
                        else if (reader.Value.ToString() == "values")
                        {
                            reader.Read();
                            collection.ReadValues(reader, serializer, attributeResolver);
                            reader.Read();
                        }
                        else
                            throw new JsonReaderException();
                        break;
                    default:
                        throw new JsonReaderException();
                }
            }

            // Steps past the collection's closing brace so the converter's loop sees the next
            // property or the outer EndObject.
            reader.Read();
        }
        /// <summary>
        /// Same grammar as ReadKnownCollection, but values go to the object-typed list for this key
        /// in unknowns.
        /// </summary>
        private void ReadUnknownCollection(JsonReader reader, JsonSerializer serializer, string key)
        {
            if (reader.TokenType != JsonToken.StartObject)
                throw new JsonReaderException();
            reader.Read();

            var collection = this.EnsureUnknownByKey(key);

            while (reader.TokenType != JsonToken.EndObject)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        if (reader.Value.ToString() == "inherit")
                        {
                            reader.Read();
                            collection.Inherit = (bool)serializer.Deserialize(reader, typeof(bool));
                            reader.Read();
                        }
                        else if (reader.Value.ToString() == "values")
                        {
                            reader.Read();
                            collection.ReadValues(reader, serializer, attributeResolver);
                            reader.Read();
                        }
                        else
                            throw new JsonReaderException();
                        break;
                    default:
                        throw new JsonReaderException();
                }
            }

            reader.Read();
        }

        /// <summary>
        /// Sends Reset, so listeners must reread everything. The handler is copied to a local
        /// first, so a concurrent unsubscribe cannot make it null between the check and the call.
        /// </summary>
        protected virtual void RaiseCollectionChanged()
        {
            NotifyCollectionChangedEventHandler handler = _collectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Consulted by GetAttributes&lt;T&gt; for types that have no own list or whose list has
        /// inherit on; also compared in EqualsImpl.
        /// </summary>
        public IAttributeSource Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
            }
        }

        public IAttributeResolver AttributeResolver
        {
            get { return attributeResolver; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Lock-free subscribe: the new delegate is swapped in only if the field still holds
            // the handler just read; otherwise the loop retries with the fresh value. Concurrent
            // add and remove calls therefore do not lose each other's handlers.
            add
            {
                NotifyCollectionChangedEventHandler expected;
                var handler = _collectionChanged;
                do
                {
                    expected = handler;
                    var updated = (NotifyCollectionChangedEventHandler)Delegate.Combine(expected, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _collectionChanged, updated, expected);
                } while (handler != expected);
            }
            remove
            {
                NotifyCollectionChangedEventHandler expected;
                var handler = _collectionChanged;
                do
                {
                    expected = handler;
                    var updated = (NotifyCollectionChangedEventHandler)Delegate.Remove(expected, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _collectionChanged, updated, expected);
                } while (handler != expected);
            }
        }
        /// <summary>
        /// Both operators use object.Equals, so two nulls are equal and a null never equals a
        /// non-null instance.
        /// </summary>
        public static bool operator ==(JsonSerializableAttributeSource left, JsonSerializableAttributeSource right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(JsonSerializableAttributeSource left, JsonSerializableAttributeSource right)
        {
            return !object.Equals(left, right);
        }
    }
}
