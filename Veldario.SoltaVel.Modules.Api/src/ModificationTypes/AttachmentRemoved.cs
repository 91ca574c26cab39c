/*
 * Builds a modification whose data is an AttachmentAddAttribute holding the name, which is null by
 * default. Unlike the other types, GetViewModel passes the file to its view model.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    /// <summary>Удалён файл вложения</summary>
    public class AttachmentRemoved : ModificationTypeBase, IModificationType
    {
        public Modification Create(string name = null)
        {
            var modification = new Modification { TypeId = TypeId };
            modification.Data.Value = new AttachmentAddAttribute
            {
                Name = name
            };
            return modification;
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new AttachmentRemovedViewModel(modification, file);
        }
    }
}
