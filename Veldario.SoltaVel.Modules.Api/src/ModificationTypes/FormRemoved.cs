/*
 * Modification type for a removed form. Create records the form title in a FormRemovedAttribute
 * under this type's TypeId, and GetViewModel builds FormRemovedViewModel from the stored
 * modification alone.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class FormRemoved : ModificationTypeBase, IModificationType
    {
        public Modification Create(string title)
        {
            return new Modification { TypeId = TypeId, Data = { Value = new FormRemovedAttribute { Title = title } } };
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new FormRemovedViewModel(modification);
        }
    }
}
