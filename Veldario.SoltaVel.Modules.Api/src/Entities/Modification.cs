/*
 * One change entry in a log record: a type id, a fallback display text, and a payload held in a
 * SerializableValue built with the given attribute resolver.
 */
using Veldario.AttributeSource.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public sealed class Modification 
    {
        private readonly SerializableValue<object> data;

        /// <summary>
        /// Passes a null resolver through to SerializableValue.
        /// </summary>
        public Modification()
            : this(null)
        {
        }

        public Modification(IAttributeResolver attributeResolver)
        {
            data = new SerializableValue<object>(attributeResolver);
        }

        public SerializableValue<object> Data
        {
            get { return data; }
        }

        public string DefaultText { get; set; }

        public string TypeId { get; set; }

        public override string ToString()
        {
            // Falls back to the type name when DefaultText is null.
            return DefaultText ?? base.ToString();
        }
    }
}
