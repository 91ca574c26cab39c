/*
 * Merges one public field across three objects. It reads the field from each object that is
 * present and casts the value to P. It then passes the three values to the typed resolver and
 * writes the result into dst.
 */
using System.Reflection;

namespace Veldario.SoltaVel.Api.Merge
{
    internal class FieldConflictResolver<P> : IPropertyConflictResolver
    {
        private readonly FieldInfo field;
        private readonly IConflictResolver<P> resolver;

        public FieldConflictResolver(FieldInfo field, IConflictResolver<P> resolver)
        {
            this.field = field;
            this.resolver = resolver;
        }

        public void Resolve(object dst, bool hasBranch, object branch, bool hasOrigin, object origin, bool hasRemote,
            object remote)
        {
            // An absent side is never read, so its object may be null. A field whose value cannot
            // be cast to P throws here, because field reads are not guarded.
            var branchValue = hasBranch ? (P) field.GetValue(branch) : default(P);
            var originValue = hasOrigin ? (P) field.GetValue(origin) : default(P);
            var remoteValue = hasRemote ? (P) field.GetValue(remote) : default(P);

            field.SetValue(dst, resolver.Resolve(hasBranch, branchValue, hasOrigin, originValue, hasRemote, remoteValue));
        }
    }
}
