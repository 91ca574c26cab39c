/*
 * TypeId defaults to the runtime type's full name, so each subclass gets its own.
 */
namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public abstract class ModificationTypeBase
    {
        public virtual string TypeId { get { return this.GetType().FullName; } }
    }
}
