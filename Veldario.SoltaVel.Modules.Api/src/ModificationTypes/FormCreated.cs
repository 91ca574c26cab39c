/*
 * Creates modification records for an added form, tagging each with this type's TypeId and storing
 * the title in a FormAddAttribute payload; GetViewModel wraps a record in FormAddViewModel and
 * ignores the file.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class FormCreated : ModificationTypeBase, IModificationType
    {
        public Modification Create(string title)
        {
            var result = new Modification
                             {
                                 TypeId = this.TypeId
                             };

            result.Data.Value = new FormAddAttribute { Title = title };

            return result;
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new FormAddViewModel(modification);
        }
    }
}
