/*
 * Keeps the file components in title order for enumeration, and also indexes them by RecId for
 * lookup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultFileComponentCollection : IFileComponentCollection
    {
        private readonly IList<IFileComponent> components;
        private readonly Dictionary<string,IFileComponent> knownComponents = new Dictionary<string, IFileComponent>();

        public DefaultFileComponentCollection(IEnumerable<IFileComponent> components)
        {
            this.components = components.OrderBy(x => x.Title).ToArray();
            foreach (var component in this.components)
            {
                // Dictionary.Add throws if two components share a RecId, or if a RecId is null, so
                // construction fails in those cases.
                knownComponents.Add(component.RecId, component);
            }
        }

        public IFileComponent GetComponent(string componentId)
        {
            // A null id is checked first because Dictionary.TryGetValue throws on a null key. An
            // unknown id also returns null.
            if (componentId == null) return null;

            if (knownComponents.TryGetValue(componentId, out var result)) return result;

            return null;
        }

        public IEnumerator<IFileComponent> GetEnumerator()
        {
            return components.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
