/*
 * Merges whole objects member by member. The constructor reflects over T's public instance
 * properties that have both a public getter and a public setter, and over T's public instance
 * fields. Members marked JsonIgnore are skipped, and one member resolver is built per remaining
 * member, properties first. Resolve creates a fresh T and lets each member resolver fill its
 * member from the three inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Api.Merge
{
    public class PerPropertyConflictResolver<T> : IConflictResolver<T>
    {
        private readonly Func<T> factory;
        private List<IPropertyConflictResolver> resolvers = new List<IPropertyConflictResolver>();

        public PerPropertyConflictResolver(Func<PropertyInfo, IPropertyConflictResolver> propFactory, Func<FieldInfo, IPropertyConflictResolver> fieldFactory, Func<T> factory)
        {
            this.factory = factory;
            var props = typeof (T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo p in props.Where(x => FilterProperty(x)))
            {
                // GetSetMethod and GetGetMethod return only public accessors, so read-only
                // properties and properties with a private setter are left out.
                if (p.GetSetMethod() != null && p.GetGetMethod() != null)
                {
                    resolvers.Add(propFactory.Invoke(p));
                }
            }
            var fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo field in fields.Where(x => FilterProperty(x)))
            {
                resolvers.Add(fieldFactory.Invoke(field));
            }
        }

        private bool FilterProperty(MemberInfo member)
        {
            // Skipped members keep whatever value the factory gives the new instance.
            if (Attribute.IsDefined(member, typeof (JsonIgnoreAttribute))) return false;
            return true;
        }

        public T Resolve(bool hasBranch, T branch, bool hasOrigin, T origin, bool hasRemote, T remote)
        {
            // A new instance is built on every call, so the inputs are never modified.
            var value = factory.Invoke();
            foreach (IPropertyConflictResolver resolver in resolvers)
            {
                // Whole objects are passed; each member resolver reads only its own member and
                // leaves absent inputs unread.
                resolver.Resolve(value, hasBranch, branch, hasOrigin, origin, hasRemote, remote);
            }
            return value;
        }
    }
}
