/*
 * Holds the values set for one attribute type, plus a flag telling the owning source whether to
 * append its parent's values. Extend keeps inheriting and appends. Inherit drops its own values
 * but keeps inheriting. Override replaces the values and stops inheritance.
 */
using System.Collections.Generic;

namespace Veldario.AttributeSource
{
    class AttributeSourceByType
    {
        /// <summary>
        /// Starts true so a newly created bucket still passes parent values through.
        /// </summary>
        protected bool inherit = true;
        public  bool Inherit
        {
            get { return inherit; }
            set { inherit = value; }
        }
    }

    class AttributeSourceByType<T> : AttributeSourceByType
    {
        List<T> implementations = new List<T>();

        public List<T> Implementations
        {
            get { return implementations; }
            set { implementations = value; }
        }

        public void ExtendAttributes(IEnumerable<T> values)
        {
            Inherit = true;
            foreach (var t in values)
            {
                implementations.Add(t);
            }
        }

        public void InheritAttributes()
        {
            Inherit = true;
            implementations.Clear();
        }

        public void OverrideAttributes(IEnumerable<T> values)
        {
            Inherit = false;
            implementations.Clear();
            foreach (var t in values)
            {
                implementations.Add(t);
            }
        }

        /// <summary>
        /// Lazy: the list is read at enumeration time, so changing it mid-enumeration throws from
        /// the List enumerator.
        /// </summary>
        public IEnumerable<T> GetAttributes()
        {
            foreach (var t in Implementations)
                yield return t;
        }
    }
}
