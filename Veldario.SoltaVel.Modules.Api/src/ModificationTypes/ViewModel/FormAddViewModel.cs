/*
 * Exposes the form title from a modification's FormAddAttribute payload, read once in the
 * constructor; Title is null when no payload was read.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class FormAddViewModel
    {
        private readonly Modification modification;
        private FormAddAttribute formAdded;

        public FormAddViewModel(Modification modification)
        {
            this.modification = modification;
            formAdded = modification.Data.GetValueAs<FormAddAttribute>();
        }

        public string Title
        {
            get { return formAdded == null ? null : formAdded.Title; }
        }
    }
}
