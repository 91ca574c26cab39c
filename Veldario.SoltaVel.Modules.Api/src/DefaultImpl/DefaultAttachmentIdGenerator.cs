/*
 * Supplies attachment ids by reusing each attachment's Name. Neither overload makes a new value,
 * and both throw InvalidOperationException when no name exists.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultAttachmentIdGenerator : IIdGenerator<Attachment>
    {
        public string GenerateId()
        {
            throw new InvalidOperationException("RecID для вложения должен быть заранее определён!");
        }

        public string GenerateId(Attachment item)
        {
            // Null and empty names both throw.
            if (string.IsNullOrEmpty(item.Name))
            {
                throw new InvalidOperationException("RecID для вложения должен быть заранее определён!");
            }

            return item.Name;
        }
    }
}
