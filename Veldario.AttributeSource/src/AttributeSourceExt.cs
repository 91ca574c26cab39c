/*
 * Single-value helpers that wrap the value in a one-element array and call the plural interface
 * members.
 */
using System.Linq;

namespace Veldario.AttributeSource
{
    public static class AttributeSourceExt
    {
        public static void ExtendAttribute<T>(this IAttributeSource source, T value)
        {
            source.ExtendAttributes<T>(new[] { value });
        }

        public static void OverrideAttribute<T>(this IAttributeSource source, T value)
        {
            source.OverrideAttributes<T>(new[] { value });
        }

        public static T GetAttribute<T>(this IAttributeSource source)
        { 
            // Own values come before the parent's, so the nearest one wins; with none, default(T)
            // is returned, such as null or 0.
            return source.GetAttributes<T>().FirstOrDefault(); 
        }
    }
}
