/*
 * An ICollection that waits to create its backing collection until the first use and then forwards
 * every member to it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    public class CollectionFactory<T> : ICollection<T>
    {
        /// <summary>
        /// Stored only; the constructor doesn't call it.
        /// </summary>
        private readonly System.Func<ICollection<T>> factory;
        private ICollection<T> collection;

        public CollectionFactory(System.Func<ICollection<T>> factory)
        {
            this.factory = factory;
        }

        public int Count
        {
            get { return Collection.Count; }
        }

        public bool IsReadOnly
        {
            get { return Collection.IsReadOnly; }
        }

        private ICollection<T> Collection
        {
            // The factory runs on the first access through any member, Count included, and its
            // result is cached. If the factory returns null, each later access calls it again and
            // the forwarded call throws.
            get { return collection ?? (collection = factory.Invoke()); }
        }

        public void Add(T item)
        {
            Collection.Add(item);
        }

        public void Clear()
        {
            Collection.Clear();
        }

        public bool Contains(T item)
        {
            return Collection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Collection.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        public bool Remove(T item)
        {
            return Collection.Remove(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
