/*
 * Merges one public property across three objects. It reads the property from each object that is
 * present, resolves the three values through the typed resolver, and sets the result on dst.
 * Unlike field merging, reads that fail are turned into default(P) instead of throwing.
 */
using System;
using System.Reflection;

namespace Veldario.SoltaVel.Api.Merge
{
    internal class PropertyConflictResolver<P> : IPropertyConflictResolver
    {
        private readonly PropertyInfo property;
        private readonly IConflictResolver<P> resolver;

        public PropertyConflictResolver(PropertyInfo property, IConflictResolver<P> resolver)
        {
            this.property = property;
            this.resolver = resolver;
        }

        public void Resolve(object dst, bool hasBranch, object branch, bool hasOrigin, object origin, bool hasRemote,
            object remote)
        {
            var branchValue = hasBranch ? TryGetValue(branch) : default(P);
            var originValue = hasOrigin ? TryGetValue(origin) : default(P);
            var remoteValue = hasRemote ? TryGetValue(remote) : default(P);

            // Exceptions from the setter are not caught and reach the caller.
            property.SetValue(dst, resolver.Resolve(hasBranch, branchValue, hasOrigin, originValue, hasRemote, remoteValue));
        }

        /// <summary>
        /// Any exception from the getter or the cast yields default(P) while the has-flag stays
        /// true. For example, an int property on a null source reads as 0 and is compared as
        /// present.
        /// </summary>
        public P TryGetValue(object source)
        {
            try
            {
               return (P) property.GetValue(source); 
            }
            catch (Exception)
            {
                return default(P);
            }
        }
    }
}
