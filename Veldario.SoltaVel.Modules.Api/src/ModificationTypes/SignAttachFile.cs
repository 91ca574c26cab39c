/*
 * Builds a modification that carries a name in a SignAttachFileAttribute under this type's TypeId,
 * and wraps such a modification in SignAttachFileViewModel; the file argument of GetViewModel is
 * not used.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class SignAttachFile : ModificationTypeBase, IModificationType
    {
        public Modification Create(string name)
        {
            var modification = new Modification
            {
                TypeId = TypeId
            };
            // The name is stored unchanged, null included.
            modification.Data.Value = new SignAttachFileAttribute
            {
                Name = name
            };
            return modification;
        }

        public object GetViewModel(Modification modification, Entities.File file)
        {
            return new SignAttachFileViewModel(modification);
        }
    }
}
