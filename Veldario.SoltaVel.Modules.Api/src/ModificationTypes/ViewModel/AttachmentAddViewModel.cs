/*
 * Reads the AttachmentAddAttribute out of a modification's data once, at construction. It exposes
 * the attribute's Name, or null when GetValueAs yields null.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class AttachmentAddViewModel
    {
        private readonly Modification modification;
        private readonly AttachmentAddAttribute attachmentAddAttribute;
        private readonly string caption = "Прикреплен файл";

        public AttachmentAddViewModel(Modification modification)
        {
            this.modification = modification;
            attachmentAddAttribute = modification.Data.GetValueAs<AttachmentAddAttribute>();
            if (Caption != null) caption = Caption;
        }

        /// <summary>
        /// Always the text from the field initializer, because the constructor only assigns the
        /// same value back.
        /// </summary>
        public string Caption => caption;

        public string Name
        {
            get { return attachmentAddAttribute == null ? null : attachmentAddAttribute.Name; }
        }
    }
}
