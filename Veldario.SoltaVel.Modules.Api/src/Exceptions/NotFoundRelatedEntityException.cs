using System;

namespace Veldario.SoltaVel.Modules.Api.Exceptions
{
    /// <summary>
    ///   Не найдена сущность, аттрибут которой, является ссылкой на сущность переданного типа
    /// </summary>
    public class NotFoundRelatedEntityException : Exception
    {
        /// <summary>
        /// Built from the type's short name, without its namespace.
        /// </summary>
        public NotFoundRelatedEntityException(Type type, string recId)
            : base(String.Format("Не найдена сущность типа \"{0}\" с идентификатором \"{1}\"", type.Name, recId))
        {
        }
    }
}
