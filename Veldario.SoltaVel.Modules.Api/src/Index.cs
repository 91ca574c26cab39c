/*
 * Wraps Autofac's keyed-service index so callers can resolve a service by key. Get returns a
 * supplied default instead of failing when the key has no registration.
 */
using Autofac.Features.Indexed;

namespace Veldario.SoltaVel.Modules.Api
{
    public sealed class Index<TKey, TService>
    {
        private readonly IIndex<TKey, TService> indexedResolver;

        public Index(IIndex<TKey,TService> indexedResolver)
        {
            this.indexedResolver = indexedResolver;
        }

        public TService Get(TKey serviceKey, TService defaultService = default(TService))
        {
            TService service;
            return TryGetValue(serviceKey, out service) ? service : defaultService;
        }

        public bool TryGetValue(TKey serviceKey, out TService service)
        {
            return indexedResolver.TryGetValue(serviceKey, out service);
        }

        public TService this[TKey key]
        {
            // Unlike Get, the indexer has no default; it passes a missing key straight to
            // Autofac's indexer, which throws.
            get { return indexedResolver[key]; }
        }
    }
}
