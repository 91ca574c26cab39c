/*
 * Reads the SignAttachFileAttribute from a modification's data once, at construction, and exposes
 * its Name, or null when GetValueAs yields null. It is the read side of SignAttachFile.Create.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class SignAttachFileViewModel
    {
        private readonly Modification modification;
        private readonly SignAttachFileAttribute signAttachFileAttribute;

        public SignAttachFileViewModel(Modification modification)
        {
            this.modification = modification;
            signAttachFileAttribute = modification.Data.GetValueAs<SignAttachFileAttribute>();
        }

        public string Name
        {
            get { return signAttachFileAttribute == null ? null : signAttachFileAttribute.Name; }
        }
    }
}
