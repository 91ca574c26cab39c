/*
 * Reads back, once at construction, the PropertyChangedAttribute that StatusChanged.Create stores,
 * and exposes From, To and Property as status text. PropertyCaption is not exposed, which matches
 * Create leaving it null. Each getter returns null when GetValueAs yields null.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class StatusChangedViewModel
    {
        private readonly Modification modification;
        private PropertyChangedAttribute statusChanged;

        public StatusChangedViewModel(Modification modification)
        {
            this.modification = modification;
            statusChanged = modification.Data.GetValueAs<PropertyChangedAttribute>();
        }

        public string From
        {
            get { return statusChanged == null ? null : statusChanged.From; }
        }

        public string To
        {
            get { return statusChanged == null ? null : statusChanged.To; }
        }

        public string Property
        {
            get { return statusChanged == null ? null : statusChanged.Property; }
        }
    }
}
