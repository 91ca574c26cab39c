/*
 * Records a status change in the same PropertyChangedAttribute shape that PropertyChanged uses,
 * and reads it back through StatusChangedViewModel.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class StatusChanged : ModificationTypeBase, IModificationType
    {
        public Modification Create(string property, StatusItem from, StatusItem to)
        {
            var modification = new Modification
            {
                TypeId = TypeId
            };
            // Statuses are stored as their ToString text and PropertyCaption stays null. A null
            // from or to throws NullReferenceException here.
            modification.Data.Value = new PropertyChangedAttribute
            {
                Property = property
                ,From = from.ToString()
                ,To = to.ToString()
            };
            return modification;
        }

        public object GetViewModel(Modification modification, Entities.File file)
        {
            return new StatusChangedViewModel(modification);
        }
    }
}
