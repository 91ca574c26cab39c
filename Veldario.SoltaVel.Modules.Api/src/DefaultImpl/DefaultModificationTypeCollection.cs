/*
 * Indexes modification types by TypeId for lookup by id.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultModificationTypeCollection : IModificationTypeCollection
    {
        private readonly Dictionary<string, IModificationType> knownTypes = new Dictionary<string, IModificationType>();

        public DefaultModificationTypeCollection(IEnumerable<IModificationType> types)
        {
            foreach (var type in types)
            {
                // A duplicate TypeId throws from Dictionary.Add, and a null TypeId also throws, so
                // the constructor fails on either.
                knownTypes.Add(type.TypeId, type);
            }
        }

        public IModificationType GetByTypeId(string id)
        {
            IModificationType result;
            if (knownTypes.TryGetValue(id, out result))
            {
                return result;
            }
            // An unknown id yields null rather than an exception; a null id, however, throws.
            return null;
        }
    }
}
