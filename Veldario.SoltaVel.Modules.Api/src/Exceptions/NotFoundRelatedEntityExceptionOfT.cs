/*
 * Generic form that passes typeof(T) to the base, so callers supply only recId.
 */
namespace Veldario.SoltaVel.Modules.Api.Exceptions
{
    public class NotFoundRelatedEntityException<T> : NotFoundRelatedEntityException
    {
        public NotFoundRelatedEntityException(string recId)
            : base(typeof(T), recId)
        {
        }
    }
}
