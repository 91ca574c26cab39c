    /*
     * Holds the values of one attribute type for JsonSerializableAttributeSource. The non-generic
     * base carries the inherit flag, collection key and Type, so lists of different T can be
     * stored together. The generic subclass keeps the List<T> and does the typed work. The source
     * creates each list through reflection, changes it through the Extend, Inherit and Override
     * methods, and fills it from JSON with ReadValues.
     */
    using System;

    namespace Veldario.AttributeSource.Json
    {
        using System.Collections;
        using System.Collections.Generic;

        internal abstract class JsonSerializableAttributeSourceByType : IEnumerable
        {
            /// <summary>
            /// True by default, so a new list adds to the parent's values instead of hiding them.
            /// </summary>
            protected bool inherit = true;
            private string attributeTypeKey;
            private Type type;

            public abstract IEnumerator GetEnumerator();

            public abstract void ReadValues(Newtonsoft.Json.JsonReader reader, Newtonsoft.Json.JsonSerializer serializer, IAttributeResolver attributeResolver);
            public abstract void CopyFrom(JsonSerializableAttributeSourceByType list);

            public bool Inherit
            {
                get { return this.inherit; }
                set { this.inherit = value; }
            }

            public string TypeKey
            {
                get { return attributeTypeKey; }
                set { attributeTypeKey = value; }
            }

            public Type Type
            {
                get { return type; }
                set { type = value; }
            }
        }

        internal class JsonSerializableAttributeSourceByType<T> : JsonSerializableAttributeSourceByType
        {
            private List<T> implementations = new List<T>();

            public List<T> Implementations
            {
                get { return implementations; }
                set { this.implementations = value; }
            }

            /// <summary>
            /// Appends to the existing values and turns inheritance on; earlier own values stay.
            /// </summary>
            public void ExtendAttributes(IEnumerable<T> values)
            {
                this.Inherit = true;
                foreach (var value in values)
                {
                    this.Implementations.Add(value);
                }
            }

            /// <summary>
            /// Leaves an empty list with inherit on, so only the parent's values are seen for this
            /// type.
            /// </summary>
            public void InheritAttributes()
            {
                this.Inherit = true;
                this.Implementations.Clear();
            }
            /// <summary>
            /// Запись в коллекцию без ременения самой коллекции, что бы не плодить огромное количество коллекций
            /// </summary>
            /// <param name="values"></param>
            public void OverrideAttributes(IEnumerable<T> values)
            {
                this.Inherit = false;
                this.Implementations.Clear();
                foreach (var value in values)
                {
                    this.Implementations.Add(value);
                }
            }

            /// <summary>
            /// Reads an array of one-property objects such as [ {"MyNs.Tag, MyLib": {...}},
            /// {"Gone.Type, Old": 5} ] and appends to the current values. A key that resolves has
            /// its value deserialized as that type and cast to T. A key that does not resolve has
            /// its value read without a type (a JToken for objects and arrays) and stored with the
            /// key as an UnknownValueContainer through the non-generic IList.
            /// </summary>
            public override void ReadValues(Newtonsoft.Json.JsonReader reader, Newtonsoft.Json.JsonSerializer serializer, IAttributeResolver attributeResolver)
            {
                if (reader.TokenType != Newtonsoft.Json.JsonToken.StartArray)
                    throw new Newtonsoft.Json.JsonReaderException();
                reader.Read();
                while (reader.TokenType != Newtonsoft.Json.JsonToken.EndArray)
                {
                    if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
                    {
                        reader.Read();
                        switch (reader.TokenType)
                        {
                            case Newtonsoft.Json.JsonToken.PropertyName:
                                string key = reader.Value.ToString();
                                Type type = attributeResolver.GetAttributeType(key);
                                // Moves onto the value; Deserialize leaves the reader on the
                                // value's last token, and the following Read reaches the wrapper's
                                // closing brace.
                                reader.Read();
                                if (type != null)
                                {
                                    this.Implementations.Add((T)serializer.Deserialize(reader, type));
                                    reader.Read();
                                }
                                else
                                {
                                    T value = (T)serializer.Deserialize(reader);
                                    ((IList)this.Implementations).Add(new UnknownValueContainer(key, value));
                                    reader.Read();
                                }
                                break;
                            default:
                                throw new Newtonsoft.Json.JsonReaderException();
                        }
                    }
                    // Each element must hold exactly one property; an element that is not an
                    // object fails this check.
                    if (reader.TokenType != Newtonsoft.Json.JsonToken.EndObject)
                        throw new Newtonsoft.Json.JsonReaderException();
                    reader.Read();
                }
            }

            /// <summary>
            /// Appends the other list's items, each cast to T, and copies its inherit flag.
            /// </summary>
            public override void CopyFrom(JsonSerializableAttributeSourceByType list)
            {
                this.Inherit = list.Inherit;
                foreach (T item in list)
                {
                    this.Implementations.Add(item);
                }
            }

            /// <summary>
            /// Lazy iterator over the live list; if the list changes while a caller is still
            /// enumerating, List&lt;T&gt; throws.
            /// </summary>
            public IEnumerable<T> GetAttributes()
            {
                foreach (var attribute in this.Implementations)
                {
                    yield return attribute;
                }
            }
            public override IEnumerator GetEnumerator()
            {
                return this.Implementations.GetEnumerator();
            }
        }
    }
