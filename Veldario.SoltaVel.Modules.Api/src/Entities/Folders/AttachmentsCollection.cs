/*
 * Stores each attachment as two repository entries: its JSON description under "attachmentinfo"
 * and its bytes under "attachments", both named by the item RecId. A signature entry may also be
 * present, and the author is read from it. CombineMultipleFolders merges the change lists of both
 * folders into one change per attachment. After changes are applied, the working folder, if set,
 * receives them too. Loading rebuilds an attachment from its info entry when one exists, or else
 * starts a new one. It then overlays id, author, file id, size and write time from the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities.Folders
{
    [JsonConverter(typeof(FileItemsCollectionJsonConverter))]
    public class AttachmentsCollection : FileItemsCollection<Attachment>
    {
        public static readonly string AttachmentsFolder = "attachments";
        public static readonly string AttachmentInfoFolder = "attachmentinfo";
        /// <summary>
        /// The trailing separator makes the signature path "signature" followed by the attachment's
        /// entry path, e.g. signature/attachments/&lt;id&gt;.
        /// </summary>
        readonly string signatureFolder = "signature" + Path.DirectorySeparatorChar;

        readonly ISignCryptography cryptography;
        readonly IWorkingFolder workingFolder;

        public AttachmentsCollection(
            File file, 
            IFileFolder folder, 
            IWorkingFolder workingFolder, 
            ISignCryptography cryptography,
            IIdGenerator<Attachment> idGenerator) :
            base(file, folder, idGenerator)
        {
            this.workingFolder = workingFolder;
            this.cryptography = cryptography;
        }

        public override IEnumerable<SerializedItem> SerializeItem(FileItem item)
        {
            // The first entry is the attachment serialized as JSON. The second entry is its raw
            // Bytes.
            yield return new SerializedItem
            {
                EntityId = Path.Combine(AttachmentInfoFolder, item.RecId),
                Bytes = new JsonSerilizationStreamSource((Attachment) item)
            };

            yield return new SerializedItem
            {
                EntityId = Path.Combine(AttachmentsFolder, item.RecId),
                Bytes = ((Attachment) item).Bytes
            };
        }

        public override IEnumerable<IFileRepositoryEntryChange> CombineMultipleFolders(
            List<Tuple<string, List<IFileRepositoryEntryChange>>> fileRepositoryEntryChange)
        {
            // First throws when either folder is missing from the input, and ToDictionary throws
            // on a duplicate info EntryId.
            var attachmentsList = fileRepositoryEntryChange.First(x => x.Item1 == AttachmentsFolder).Item2;
            var infoList = fileRepositoryEntryChange.First(x => x.Item1 == AttachmentInfoFolder).Item2.ToDictionary(x=>x.EntryId);
            foreach (var attachmentChange in attachmentsList)
            {
                // A Created, Updated or Deleted bytes entry is reported as it is. When the bytes
                // are Unmodified, an info change of Created, Updated or Unmodified is reported
                // instead, with the bytes' EntryId and VersionId. For example, unchanged bytes
                // with edited info give Updated.
                switch (attachmentChange.Change)
                {
                    case FileRepositoryEntryChange.Created:
                    case FileRepositoryEntryChange.Updated:
                    case FileRepositoryEntryChange.Deleted:
                        yield return attachmentChange;
                        break;
                    case FileRepositoryEntryChange.Unmodified:

                        if (infoList.ContainsKey(attachmentChange.EntryId))
                        {
                            var infoChange = infoList[attachmentChange.EntryId];
                            switch (infoChange.Change)
                            {
                                case FileRepositoryEntryChange.Created:
                                case FileRepositoryEntryChange.Updated:
                                case FileRepositoryEntryChange.Unmodified:

                                    yield return new DefaultImpl.EntryChange
                                    {
                                        Change = infoChange.Change,
                                        EntryId = attachmentChange.EntryId,
                                        VersionId = attachmentChange.VersionId
                                    };
                                    break;

                                default:
                                    // Any other info state, such as Deleted, leaves the bytes
                                    // change as it stands.
                                    yield return attachmentChange;
                                    break;
                            }
                        }
                        else yield return attachmentChange;
                        break;

                    default:
                        // Any other state of the bytes entry throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override void AfterChangesApplied(string fileId, IEnumerable<IFileRepositoryEntryChange> fileRepositoryEntryChange)
        {
            // The base handling runs before the working folder is updated.
            base.AfterChangesApplied(fileId, fileRepositoryEntryChange);

            if (workingFolder != null)
            {
                workingFolder.ApplyChanges(fileId, fileRepositoryEntryChange);
            }
        }

        protected override FileItem DeserializeObject(IFileRepositoryConnection fileConnection, string entryId)
        {
            var attachmentEntryId = Path.Combine(AttachmentsFolder, entryId);
            IFileRepositoryEntry attachmentEntry = fileConnection.GetEntry(Path.Combine(AttachmentsFolder, entryId));

            Attachment attachment = null;
            // Если .att есть, грузим из него
            var infoEntryId = Path.Combine(AttachmentInfoFolder, entryId);
            // The info entry is read only if it exists. If its content is null, the attachment
            // stays null and falls through to a new instance.
            if (fileConnection.GetEntry(infoEntryId) != null)
            {
                var infoContent = fileConnection.GetEntryContent(infoEntryId, null);
                if (infoContent != null)
                    using (var stream = infoContent.GetStream())
                    using (var reader = new StreamReader(stream))
                    {
                        // What is kept is the copy returned by GetCopy(entryId).
                        attachment = JsonConvert.DeserializeObject<Attachment>(reader.ReadToEnd(), 
                            new JsonSerializerSettings()).GetCopy(entryId);
                    }
            }

            if (attachment == null)
                attachment = new Attachment(workingFolder);


            // The author stays null unless a signature entry exists.
            UserInfo userInfo = null;
            var signatureEntry = fileConnection.GetEntry(Path.Combine(signatureFolder, attachmentEntryId));

            if (signatureEntry != null)
            {
                var signatureContent = fileConnection.GetEntryContent(Path.Combine(signatureFolder, attachmentEntryId), null);
                var signature = signatureContent.GetBytes();
                userInfo = cryptography.GetUserFromSignature(signature);
            }

            attachment.RecId = entryId;
            // Author is always overwritten, so an author stored in the info JSON is replaced, with
            // null when there is no signature.
            attachment.Author = userInfo;
            // A missing name falls back to the entry id.
            attachment.Name = attachment.Name ?? entryId;
            attachment.FileId = fileConnection.FileId;
            // Size and write time come from the bytes entry when it exists. Otherwise the values
            // from the JSON are kept.
            attachment.FileSize = attachmentEntry != null ? attachmentEntry.Size : attachment.FileSize;
            attachment.LastWriteTime = attachmentEntry != null ? attachmentEntry.LastWriteTime : attachment.LastWriteTime;
            
            // The state is set last, after all the assignments above.
            attachment.ItemState = FileItemValueState.Unchanged;
            return attachment;
        }

    }
}
