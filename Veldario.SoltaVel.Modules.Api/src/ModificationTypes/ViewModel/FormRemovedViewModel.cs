/*
 * Exposes the title of a removed form from a modification's FormRemovedAttribute payload, read
 * once in the constructor; Title is null when no payload was read.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class FormRemovedViewModel
    {
        private readonly Modification modification;
        private FormRemovedAttribute formRemoved;

        public FormRemovedViewModel(Modification modification)
        {
            this.modification = modification;
            formRemoved = modification.Data.GetValueAs<FormRemovedAttribute>();
        }

        public string Title
        {
            get { return formRemoved == null ? null : formRemoved.Title; }
        }
    }
}
