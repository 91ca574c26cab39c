/*
 * Wraps a factory delegate as a sequence: each enumeration calls the factory anew, so every
 * foreach sees freshly produced items and nothing is cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    public class EnumerableFactory<T> : IEnumerable<T>
    {
        private readonly Func<IEnumerable<T>> factory;

        public EnumerableFactory(Func<IEnumerable<T>> factory)
        {
            this.factory = factory;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return factory.Invoke().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
