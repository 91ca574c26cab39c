/*
 * Wraps a value of an interface or abstract type. On writing, a type attribute holds the runtime
 * type's assembly-qualified name, or "null" when there is no value, and the value follows,
 * serialized for that runtime type. On reading, the named type must resolve and be assignable to
 * T, otherwise a FormatException is thrown. Equality, hashing and the implicit conversions all
 * work on the wrapped value, so the wrapper can stand in for a bare T.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Veldario.AttributeSource.Json;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Контейнер для плагин-реализаций интерфейсов и абстрактных классов.
    /// При сериализации в xml записывается и тип реального объекта (за счет реализации IXmlSerializable);
    /// при использовании с контейнером внедрения зависимостей (Autofac) плагин-реализации, ассоциированные
    /// с абстрактными классами или интерфейсами, разрешаются в конкретный тип.
    /// </summary>
    /// <typeparam name="T">Тип интерфейса или абстрактного класса</typeparam>
    [JsonConverter(typeof(AutoPropertyJsonConverter))]
    public sealed class SerializableValue<T> : ISerializableValue, IXmlSerializable
    {
        readonly IAttributeResolver resolver;
        XmlSerializer serializer;
        T value;

        public SerializableValue()
            : this(DefaultAttributeResolver.Instance, default(T))
        {
        }

        public SerializableValue(T val)
            : this(DefaultAttributeResolver.Instance, val)
        {
        }

        public SerializableValue(IAttributeResolver resolver, T val)
        {
            this.resolver = resolver;
            Value = val;
        }

        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        IAttributeResolver ISerializableValue.AttributeResolver
        {
            get { return resolver; }
        }
        string ISerializableValue.Key
        {
            // Key is null when no value is held; otherwise the resolver maps the value's runtime
            // type, not T, to its attribute key.
            get { return Value == null ? null : resolver.GetAttributeKey(Value.GetType()); }
        }

        object ISerializableValue.Value
        {
            get { return Value; }
            set
            {
                // A null object resets the value to default(T); any other object must be castable
                // to T, or the cast throws InvalidCastException.
                if (value == null)
                {
                    Value = default(T);
                }
                else
                {
                    Value = (T)value;
                }
            }
        }

        XmlSerializer Serializer
        {
            get
            {
                // The serializer for T is created on first use and reused by this instance after
                // that.
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(T));
                }
                return serializer;
            }
        }

        public static bool operator ==(SerializableValue<T> left, SerializableValue<T> right)
        {
            return Equals(left, right);
        }

        public static bool operator ==(T left, SerializableValue<T> right)
        {
            // The operands are swapped so that the wrapper's Equals override runs and compares the
            // bare T against the wrapped value.
            return Equals(right, left);
        }

        public static bool operator ==(SerializableValue<T> left, T right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Converting a null wrapper to T throws NullReferenceException, because Value is read
        /// without a null check.
        /// </summary>
        public static implicit operator T(SerializableValue<T> setting)
        {
            return setting.Value;
        }

        public static implicit operator SerializableValue<T>(T setting)
        {
            return new SerializableValue<T>(setting);
        }

        public static bool operator !=(SerializableValue<T> left, SerializableValue<T> right)
        {
            return !Equals(left, right);
        }

        public static bool operator !=(T left, SerializableValue<T> right)
        {
            return !Equals(right, left);
        }

        public static bool operator !=(SerializableValue<T> left, T right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // A bare T is compared directly with the wrapped value, so a SerializableValue<int>
            // holding 5 equals a boxed 5.
            if (typeof(T).IsAssignableFrom(obj.GetType()))
            {
                var otherValue = (T) obj;
                return EqualityComparer<T>.Default.Equals(Value, otherValue);
            }
            // Only a wrapper of exactly the same closed type goes on to the value comparison.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SerializableValue<T>)obj);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(Value);
        }

        public T1 GetValueAs<T1>() where T1 : class
        {
            return Value as T1;
        }

        #region IXmlSerializable

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (!reader.HasAttributes)
            {
                throw new FormatException("expected a type attribute!");
            }

            string type = reader.GetAttribute("type");

            // Read moves past the wrapper's start element, so the value serializer starts at the
            // inner payload element.
            reader.Read(); // consume the value
            if (type == "null")
            {
                return;
            }

            XmlSerializer valueSerializer;
            // When the attribute equals this wrapper's full name, the cached serializer for T is
            // used; otherwise the named type is resolved and given its own serializer.
            if (type != GetType().FullName)
            {
                Type valueType = Type.GetType(type);
                // A type that does not resolve or is not assignable to T is rejected, so the payload
                // cannot produce a value of another hierarchy.
                if (valueType == null || !typeof(T).IsAssignableFrom(valueType))
                {
                    throw new FormatException("unexpected type attribute!");
                }
                valueSerializer = new XmlSerializer(valueType);
            }
            else
            {
                valueSerializer = Serializer;
            }

            Value = (T)valueSerializer.Deserialize(reader);

            // Consumes the wrapper's closing tag, so the reader ends up after this element.
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (Value == null)
            {
                writer.WriteAttributeString("type", "null");
                return;
            }
            // The assembly-qualified name lets Type.GetType resolve the type on reading, even when
            // it is defined in another assembly.
            writer.WriteAttributeString("type", Value.GetType().AssemblyQualifiedName);
            new XmlSerializer(Value.GetType()).Serialize(writer, Value);
        }
        #endregion

        protected bool Equals(SerializableValue<T> other)
        {
            return EqualityComparer<T>.Default.Equals(Value, other.Value);
        }
    }
}
