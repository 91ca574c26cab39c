/*
 * A message with a Guid id, a type name and an attribute source, compared by value on all three.
 * The constructor that takes only a type assigns a fresh Guid, and the two-argument constructor
 * replaces it with the given id. The parameterless constructor leaves Id as Guid.Empty and
 * MessageType as null.
 */
using System;
using Veldario.AttributeSource.Json;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
    public sealed class Message : IEquatable<Message>
    {
        private JsonSerializableAttributeSource attributes;

        public Guid Id { get; set; }

        public override string ToString()
        {
            return $"{{Id={Id}, Attributes={Attributes}}}";
        }

        public JsonSerializableAttributeSource Attributes
        {
            // Never returns null: a missing or nulled source is replaced by an empty one on read,
            // so Equals and GetHashCode always see a value.
            get { return attributes ?? (attributes = new JsonSerializableAttributeSource()); }
            set { attributes = value; }
        }

        public string MessageType { get; set; }

        public Message(string messageType)
        {
            MessageType = messageType;
            Id = Guid.NewGuid();
        }

        public Message(string messageType, Guid id) : this(messageType)
        {
            Id = id;
        }

        public Message()
        {
        }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Message && Equals((Message) obj);
        }

        public bool Equals(Message other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id.Equals(other.Id) && Equals(Attributes, other.Attributes) && string.Equals(MessageType, other.MessageType);
        }

        /// <summary>
        /// The hash comes from mutable properties, so changing one while the message is a
        /// dictionary key or sits in a set makes later lookups miss it.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode*397) ^ (Attributes != null ? Attributes.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (MessageType != null ? MessageType.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
