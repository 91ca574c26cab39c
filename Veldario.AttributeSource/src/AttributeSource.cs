/*
 * Stores attribute values per type, each type in its own bucket inside a map. Lookups can also
 * combine those values with an optional parent source. Extend, Inherit and Override all create the
 * bucket for T on first use and pass the call to it. GetAttributes reads that bucket's Inherit
 * flag to decide whether the parent's results follow its own. If T has no bucket, the lookup goes
 * straight to the parent, or returns an empty array when there is no parent.
 */
using System;
using System.Collections.Generic;

namespace Veldario.AttributeSource
{
    public class AttributeSource : IAttributeSource
    {
        public static readonly IAttributeFactory DefaultAttributeFactory = new DefaultAttributeFactory();

        private readonly IAttributeFactory attributeFactory;

        IAttributeSource parent;

        /// <summary>
        /// Each key maps to an AttributeSourceByType&lt;T&gt; closed over that same key, which is
        /// what lets the casts in the generic methods succeed.
        /// </summary>
        Dictionary<Type, AttributeSourceByType> map = new Dictionary<Type, AttributeSourceByType>();

        public AttributeSource()
            : this(DefaultAttributeFactory)
        {

        }

        public AttributeSource(IAttributeFactory attributeFactory)
        {
            this.attributeFactory = attributeFactory;
        }

        public IAttributeSource Parent { get { return parent; } set { parent = value; } }

        public void ExtendAttributes<T>(IEnumerable<T> values)
        {
            ((AttributeSourceByType<T>)EnsureSourceByType(typeof(T) ) ).ExtendAttributes(values);
        }

        public void InheritAttributes<T>()
        {
            ((AttributeSourceByType<T>)EnsureSourceByType(typeof(T))).InheritAttributes();
        }

        public void OverrideAttributes<T>(IEnumerable<T> values)
        {
            ((AttributeSourceByType<T>)EnsureSourceByType(typeof(T))).OverrideAttributes(values);
        }

        public IEnumerable<T> GetAttributes<T>()
        {
            AttributeSourceByType byType;
            if (map.TryGetValue(typeof(T), out byType))
            {
                var my = (AttributeSourceByType<T>)byType;
                // Example: a child extended with [1] whose parent holds [2] yields 1 then 2, but
                // after overriding with [3] it yields only 3.
                if (my.Inherit && Parent != null)
                {
                    return GetMyAndParent<T>(my);
                }
                else
                {
                    return my.GetAttributes();
                }
            }
            else
            {
                // A type never touched on this source behaves as if inheriting, so the parent's
                // answer passes through unchanged.
                if (Parent != null)
                {
                    return Parent.GetAttributes<T>();
                }
            }
            return new T[0];
        }

        /// <summary>
        /// Deferred iterator: Parent is read only when enumeration reaches the second loop, so
        /// reassigning Parent before then changes the results.
        /// </summary>
        private IEnumerable<T> GetMyAndParent<T>(AttributeSourceByType<T> my)
        {
            foreach (var t in my.GetAttributes())
                yield return t;
            foreach (var t in Parent.GetAttributes<T>())
                yield return t;
        }


        private AttributeSourceByType EnsureSourceByType(Type type)
        {
            AttributeSourceByType ret;
            if (map.TryGetValue(type, out ret))
            {
                return ret;
            }
            else
            {   
                // Reflection is needed because only a runtime Type is available here; it relies on
                // the implicit parameterless constructor of AttributeSourceByType<T>.
                ret =(AttributeSourceByType) Activator.CreateInstance(typeof(AttributeSourceByType<>).MakeGenericType(type));
                map[type] = ret;
                return ret;
            }
        }
    }
}
