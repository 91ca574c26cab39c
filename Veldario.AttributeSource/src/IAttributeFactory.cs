namespace Veldario.AttributeSource
{
    /// <summary>
    /// Interface for creating instances of attributes.
    /// <seealso cref="AttributeSource"/>
    /// </summary>
    public interface IAttributeFactory
    {
        /// <summary>
        /// Lets callers check before calling CreateAttributeInstance for a type that cannot be
        /// built.
        /// </summary>
        bool CanCreateAttributeInstance<T>();

        T CreateAttributeInstance<T>();
    }
}
