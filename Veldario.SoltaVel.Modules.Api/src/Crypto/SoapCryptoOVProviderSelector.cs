/*
 * Picks a crypto provider: each call refreshes every provider, then returns the enabled one with
 * the highest Priority, or an empty provider when none is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;

namespace Veldario.SoltaVel.Modules.Api.Crypto
{
    public sealed class SoapCryptoOVProviderSelector
    {
        private readonly IEnumerable<ISoapCryptoOVProvider> _providers;

        public SoapCryptoOVProviderSelector(IEnumerable<ISoapCryptoOVProvider> providers)
        {
            _providers = providers.ToArray();
        }

        public ISoapCryptoOVProvider GetProvider()
        {
            foreach (var provider in _providers) provider.Update();
            // OrderBy is stable, so when priorities are equal, Last picks the latest provider in
            // the injected order.
            var ordered = _providers.Where(item => item.IsEnabled).OrderBy(item => item.Priority);
            return ordered.Any() ? ordered.Last() : new EmptySoapCryptoOVProvider();
        }
    }
}
