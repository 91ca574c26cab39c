/*
 * Presents a file-change modification as a caption plus the attachment name read from its
 * AttachmentModifyAttribute payload; Name is null when no payload was read.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class AttachmentModifyViewModel
    {
        private readonly Modification modification;
        private readonly AttachmentModifyAttribute attachmentModAttribute;
        private readonly string caption = "Изменен файл";

        public AttachmentModifyViewModel(Modification modification,string caption = null)
        {
            this.modification = modification;
            attachmentModAttribute = modification.Data.GetValueAs<AttachmentModifyAttribute>();
            // A non-null argument, including an empty string, overrides the default caption.
            if (caption != null) this.caption = caption;
        }

        public string Caption
        {
            get { return caption; }
        }

        public string Name
        {
            get { return attachmentModAttribute == null ? null : attachmentModAttribute.Name; }
        }
    }
}
