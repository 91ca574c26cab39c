/*
 * Base for file items that own a JSON-serializable attribute source, created once in the
 * constructor and exposed read-only through Attributes.
 */
using Veldario.AttributeSource.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public abstract class FileItemWithAttributes : FileItem
    {
        private readonly JsonSerializableAttributeSource _attributes;

        public FileItemWithAttributes()
            : this(null)
        {
        }

        public FileItemWithAttributes(IAttributeResolver attributeResolver)
        {
            // A null resolver, including the one the parameterless constructor passes, falls back
            // to DefaultAttributeResolver.Instance.
            _attributes = new JsonSerializableAttributeSource(attributeResolver ?? DefaultAttributeResolver.Instance);
        }

        public JsonSerializableAttributeSource Attributes { get { return _attributes; } }
    }
}
