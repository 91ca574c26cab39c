/*
 * Keeps values of type T in one concurrent dictionary keyed by record id, serving both the
 * repository and the cache interface through the same methods.
 */
using System.Collections.Concurrent;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Modules;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's database repository (IRepository, IRepositoryCache): values by record id.
    /// </summary>
    public class InMemoryRepository<T> : IRepository<T>, IRepositoryCache<T>
    {
        private readonly ConcurrentDictionary<string, T> values = new ConcurrentDictionary<string, T>();

        /// <summary>
        /// An unknown id gives default(T), null for reference types, instead of throwing.
        /// </summary>
        public T Read(string recId) => values.TryGetValue(recId, out var value) ? value : default(T);

        public bool Contains(string recId) => values.ContainsKey(recId);

        /// <summary>
        /// Create overwrites an existing id just as Update does, with no duplicate check.
        /// </summary>
        public void Create(string recId, T value) => values[recId] = value;

        public void Update(string recId, T value) => values[recId] = value;
    }
}
