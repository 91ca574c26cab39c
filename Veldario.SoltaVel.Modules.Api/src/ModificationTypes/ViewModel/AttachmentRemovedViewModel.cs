/*
 * Presents a removed-attachment modification and offers a command that restores the attachment
 * from its version history. The payload is read as AttachmentAddAttribute and its name drives
 * every lookup; CanRestore reports whether both that payload and the owning file are present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class AttachmentRemovedViewModel
    {
        private readonly AttachmentAddAttribute attachmentAddAttribute;
        private readonly Modification modification;
        private readonly File file;
        private readonly string caption = "Удален файл";

        public AttachmentRemovedViewModel(Modification modification, File file)
        {
            this.modification = modification;
            this.file = file;
            attachmentAddAttribute = modification.Data.GetValueAs<AttachmentAddAttribute>();
            if(Caption != null)
            {
                caption = Caption;
            }
            RestoreCommand = new RelayViewModelCommand(ExecuteRestoreCommand);
        }

        public bool CanRestore
        {
            get { return attachmentAddAttribute != null && file != null; }
        }

        public string Caption
        {
            get { return caption; }
        }

        public string Name
        {
            get { return attachmentAddAttribute == null ? null : attachmentAddAttribute.Name; }
        }

        public IViewModelCommand RestoreCommand { get; private set; }

        private void ExecuteRestoreCommand()
        {

            var name = attachmentAddAttribute.Name;
            // Takes the first history entry that has a version id; if there is none, the command
            // does nothing.
            IEnumerable<FileItemHistory> history = file.GetAttachments().GetHistory(name);

            FileItemHistory lastAttachmentVersion =
                history.FirstOrDefault(x => !string.IsNullOrEmpty(x.VersionId));

            if (lastAttachmentVersion != null)
            {
                // Reuses the attachment with that id or has the collection create one, so
                // restoring works whether or not the entry still exists.
                Attachment attachment = file.GetAttachmentById(name) ?? 
                    file.GetAttachments().Ensure<Attachment>(name);

                // The version is copied fully into memory so its stream is closed before the bytes
                // are assigned; 1024 is only the starting capacity.
                using (var ms = new MemoryStream(1024))
                {
                    using (
                        Stream stream =
                            file.GetAttachments().GetEntryContent(name, lastAttachmentVersion.VersionId).GetStream())
                        stream.CopyTo(ms);

                    attachment.Bytes = new ByteArrayStreamSource(ms.ToArray());
                }
                    
                attachment.Invalidate();

                // The restore is logged as an attachment-add under the entry's full id before
                // CommitChanges saves content and log together.
                file.LogRecord[file.GetAttachments().GetFullEntryId(name)].Add(new AttachmentAdd().Create(name));
                
                file.CommitChanges();
            }
        }
    }
}
