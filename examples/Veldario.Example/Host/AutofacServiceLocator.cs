using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Veldario.Example.Host
{
    /// <summary>
    /// The caller's service locator over the client's container (the Autofac adapter for CommonServiceLocator is not
    /// served): named instances by key, the unnamed one without.
    /// </summary>
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext context;

        public AutofacServiceLocator(IComponentContext context)
        {
            this.context = context;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? context.Resolve(serviceType) : context.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var all = (IEnumerable<object>)context.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
            return all.ToArray();
        }
    }
}
