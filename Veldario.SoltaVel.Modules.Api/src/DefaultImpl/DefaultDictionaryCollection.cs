/*
 * Presents the dictionaries of all injected providers as one sequence, joined in provider order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultDictionaryCollection : IDictionaryCollection
    {
        private readonly IEnumerable<IDictionaryProvider> providers;

        public DefaultDictionaryCollection(IEnumerable<IDictionaryProvider> providers)
        {
            this.providers = providers;
        }

        public IEnumerator<IDictionaryDescription> GetEnumerator()
        {
            // SelectMany is lazy, so GetDictionaries is called on each provider only as
            // enumeration reaches it. Every new enumeration queries the providers again.
            return this.providers.SelectMany(dictionaryProvider => dictionaryProvider.GetDictionaries()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
