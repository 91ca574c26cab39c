using System.Collections.Generic;

namespace Veldario.AttributeSource
{
    /// <summary>
    /// Interface for supplying attributes, in a hierarchical model.
    /// <seealso cref="AttributeSourceExt"/>
    /// </summary>
    public interface IAttributeSource
    {
        /// <summary>
        /// Adds values at this level and re-enables reading the parent's values after them.
        /// </summary>
        void ExtendAttributes<T>(IEnumerable<T> values);

        void InheritAttributes<T>();

        /// <summary>
        /// Replaces this level's values and stops falling back to the parent for this type.
        /// </summary>
        void OverrideAttributes<T>(IEnumerable<T> values);

        IEnumerable<T> GetAttributes<T>();
    }
}
