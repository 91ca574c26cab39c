using System.Collections.Concurrent;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.Example.Host
{
    /// <summary>The caller's repository cache, in memory: values by RecId; Read gives null (default) for an unknown RecId.</summary>
    public class InMemoryRepositoryCache<T> : IRepositoryCache<T>
    {
        private readonly ConcurrentDictionary<string, T> values = new ConcurrentDictionary<string, T>();

        public T Read(string recId)
        {
            T value;
            return values.TryGetValue(recId, out value) ? value : default(T);
        }

        public bool Contains(string recId)
        {
            return values.ContainsKey(recId);
        }

        public void Create(string recId, T value)
        {
            values[recId] = value;
        }
    }
}
