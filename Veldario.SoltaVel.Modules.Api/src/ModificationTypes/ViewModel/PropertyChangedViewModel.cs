/*
 * Exposes the PropertyChangedAttribute written by PropertyChanged.Create. The payload is read from
 * the modification's data once, in the constructor. Each property returns the matching value, or
 * null when GetValueAs yields null.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class PropertyChangedViewModel
    {
        private readonly Modification modification;
        private readonly PropertyChangedAttribute propertyChanged;

        public PropertyChangedViewModel(Modification modification)
        {
            this.modification = modification;
            // Read only once; each getter below checks this field for null rather than reading the
            // data again.
            propertyChanged = modification.Data.GetValueAs<PropertyChangedAttribute>();
        }

        public string From
        {
            get { return propertyChanged == null ? null : propertyChanged.From; }
        }

        public string To
        {
            get { return propertyChanged == null ? null : propertyChanged.To; }
        }

        public string Property
        {
            get { return propertyChanged == null ? null : propertyChanged.Property; }
        }

        public string PropertyCaption
        {
            get { return propertyChanged == null ? null : propertyChanged.PropertyCaption; }
        }
    }
}
