/*
 * Wraps Autofac's Owned so callers get the resolved Value. Dispose releases the lifetime scope
 * Autofac created for it, disposing the value and its owned dependencies.
 */
using System;
using Autofac.Features.OwnedInstances;

namespace Veldario.SoltaVel.Modules.Api
{
    public sealed class Owned<T> : IDisposable
    {
        private readonly Autofac.Features.OwnedInstances.Owned<T> ownedInstance;

        public Owned(Autofac.Features.OwnedInstances.Owned<T> ownedInstance)
        {
            this.ownedInstance = ownedInstance;
        }

        public T Value
        {
            get { return ownedInstance.Value; }
        }

        public void Dispose()
        {
            ownedInstance.Dispose();
        }
    }
}
