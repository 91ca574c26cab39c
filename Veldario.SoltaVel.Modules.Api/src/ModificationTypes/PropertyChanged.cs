/*
 * Builds a modification that records one property change, storing the name, caption, old value and
 * new value as a PropertyChangedAttribute under this type's TypeId. PropertyChangedViewModel reads
 * it back, and the file argument of GetViewModel is not used.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class PropertyChanged : ModificationTypeBase, IModificationType
    {
        public Modification Create(string property, string propertyCaption, string from, string to)
        {
            var modification = new Modification
            {
                TypeId = TypeId
            };
            // Values are stored as given, null included.
            modification.Data.Value = new PropertyChangedAttribute
            {
                Property = property
                ,PropertyCaption = propertyCaption
                ,From = from
                ,To = to
            };
            return modification;
        }

        public object GetViewModel(Modification modification, Entities.File file)
        {
            return new PropertyChangedViewModel(modification);
        }
    }
}
