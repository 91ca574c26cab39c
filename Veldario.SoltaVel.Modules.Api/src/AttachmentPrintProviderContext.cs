/*
 * Supplies an attachment to printing as a name, a path and a stream. It prefers a file in the
 * optional working folder and falls back to the attachment's in-memory bytes when no folder is
 * given.
 */
using System;
using System.IO;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    public class AttachmentPrintProviderContext : IPrintProviderContext
    {
        private readonly Attachment attachment;
        private readonly IWorkingFolder workingFolder;

        public AttachmentPrintProviderContext(Attachment attachment, IWorkingFolder workingFolder = null)
        {
            if (attachment == null)
                throw new ArgumentNullException("attachment");

            this.attachment = attachment;
            this.workingFolder = workingFolder;
        }

        public string GetFileName()
        {
            return Path.GetFileName(attachment.RecId);
        }

        public Stream GetStream()
        {
            var path = GetPath();
            // GetPath returns null when there is no working folder, so the in-memory bytes are
            // used. With a folder, the file is opened read-only and other readers are still
            // allowed.
            return string.IsNullOrEmpty(path)
                       ? attachment.Bytes.GetStream()
                       : new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public string GetPath()
        {
            return workingFolder == null ? null : workingFolder.GetEntryUrl(attachment).LocalPath;
        }
    }
}
