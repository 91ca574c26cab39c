/*
 * Provides the folder for attachments and their attachmentinfo entries: it creates collection and
 * item objects for a file and merges the two sibling folders together. Merging starts at the
 * attachments node and finds the attachmentinfo folder among the root's children. Both are then
 * walked in step, with each attachment matched to an info entry by name, ignoring case.
 * Non-conflicting nodes are copied by the shared simple merger along with their signature folders.
 * Conflicting attachments are kept as up to three renamed copies, and conflicting info entries are
 * deserialized, resolved, reserialized and re-signed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Experimental.IO;
using Newtonsoft.Json;
using Veldario.SoltaVel.Api.Merge;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Merge;
using IConflictResolver = Veldario.SoltaVel.Modules.Api.IConflictResolver;

namespace Veldario.SoltaVel.Modules.Api.Entities.Folders
{
    /// <summary>
    /// Папка аттачментов и аттачментинфо
    /// </summary>
    public class AttachmentsFolder : IFileFolder, IConflictResolver
    {
        /// <summary>
        /// Signs each re-serialized attachmentinfo entry during merge, and is also handed to every
        /// collection built by CreateCollection.
        /// </summary>
        private readonly ISignCryptography cryptography;
        /// <summary>
        /// Only passed through to collections; the merge code does not use it.
        /// </summary>
        private readonly IIdGenerator<Attachment > idGenerator;
        /// <summary>
        /// Decides the content of an attachmentinfo entry when it is in conflict; see
        /// ResolveAttachmentInfoWithResolver.
        /// </summary>
        private readonly Veldario.SoltaVel.Api.Merge.IConflictResolver<Attachment> attachmentInfoResolver;
        /// <summary>
        /// May be null through the constructor default, and is forwarded unchanged to new
        /// collections and attachments.
        /// </summary>
        private readonly IWorkingFolder workingFolder;
        
        /// <summary>
        /// Создает новый экземпляр <see cref="AttachmentsFolder"/>
        /// </summary>
        /// <param name="cryptography">Криптография</param>
        /// <param name="idGenerator">Генератор id</param>
        /// <param name="attachmentInfoResolver">Решатель_конфликта</param>
        /// <param name="workingFolder">Пользовательская заглушка</param>
        public AttachmentsFolder(
            ISignCryptography cryptography,
            IIdGenerator<Attachment> idGenerator,
            Veldario.SoltaVel.Api.Merge.IConflictResolver<Attachment> attachmentInfoResolver,
            IWorkingFolder workingFolder = null)
        {
            this.workingFolder = workingFolder;
            this.cryptography = cryptography;
            this.idGenerator = idGenerator;
            this.attachmentInfoResolver = attachmentInfoResolver;
        }

        /// <inheritdoc />
        public string FolderName
        {
            get { return AttachmentsCollection.AttachmentsFolder; }
        }

        /// <inheritdoc />
        public string Title
        {
            get { return "Вложения"; }
        }

        /// <inheritdoc />
        public FileItemsCollection CreateCollection(File file)
        {
            return new AttachmentsCollection(file, this, workingFolder, cryptography, idGenerator);
        }

        /// <inheritdoc />
        public FileItem CreateItem()
        {
            return new Attachment(workingFolder);
        }

        /// <inheritdoc />
        public Stream ResolveConflict(string filename, Stream localStream, Stream originStream, Stream remoteStream)
        {
            throw new NotImplementedException();
        }


        /// <inheritdoc />
        public void ResolveConflict(MergeTreeNodeWithSignature attachments)
        {
            throw new NotImplementedException("Больше не поддерживается");
        }

        /// <inheritdoc />
        public IMergeResultTreeNode ResolveConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {
            if (mergeTreeNode == null) throw new ArgumentNullException("mergeTreeNode");
            // The attachmentinfo folder is looked up among the root's children, so a root without
            // a child list cannot be merged.
            if (mergeTreeNode.Root == null || mergeTreeNode.Root.ChildNodes == null)
            {
                throw new ArgumentException("Неправильно сформировано дерево для мерджа.");
            }

            // Matching ignores case, like the per-attachment matching in DirectoryTotalConflict.
            var attachmentInfoNode = mergeTreeNode.Root.ChildNodes.FirstOrDefault(childNode =>
                string.Equals(childNode.Name, AttachmentsCollection.AttachmentInfoFolder, StringComparison.InvariantCultureIgnoreCase));
            if (attachmentInfoNode == null) throw new ArgumentException("Не найдена папка attachmentinfo в дереве мерджа.");

            // The attachmentinfo result is placed under the same parent as the attachments result,
            // so the two end up as siblings. When the result is not null, the check then requires
            // the merged attachment names to equal the names in the merged attachmentinfo folder
            // found under the result root.
            var folder = ResolveAttachmentFolder(mergeTreeNode, parent, attachmentInfoNode, parent);
            // A null folder means the attachments folder merged to the null node; then there is
            // nothing to check.
            if (folder != null)
                AttachmentSanityCheck(folder.ChildNodes, folder.Root.ChildNodes.First(a =>
                    string.Equals(a.Name, AttachmentsCollection.AttachmentInfoFolder, StringComparison.InvariantCultureIgnoreCase)).ChildNodes);
            return folder;
        }

        private IMergeResultTreeNode ResolveAttachmentFolder(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent,
            IMergeTreeNode attachmentInfoNode, IMergeResultTreeNode attachmentInfoParent)
        {
            // A node outside conflict takes the simple path. Otherwise each child attachment is
            // resolved one by one under a rebuilt folder.
            if (!mergeTreeNode.IsInConflict())
            {
                return ResolveNonAttachmentConflict(mergeTreeNode, parent, attachmentInfoNode, attachmentInfoParent);
            }
            return ResolveTotalConflict(mergeTreeNode, parent, attachmentInfoNode, attachmentInfoParent);
        }

        private IMergeResultTreeNode ResolveTotalConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent,
            IMergeTreeNode attachmentInfoNode, IMergeResultTreeNode attachmentInfoParent)
        {
            return DirectoryTotalConflict(mergeTreeNode, parent, attachmentInfoNode, attachmentInfoParent);
        }

        private IMergeResultTreeNode DirectoryTotalConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent, IMergeTreeNode attachmentInfoNode,
            IMergeResultTreeNode attachmentInfoParent)
        {
            // Each rebuilt folder takes its object from the first side that exists, checked in the
            // order local, remote, origin.
            var folderObject = NotNullMergeTreeObject(mergeTreeNode);
            var attachmentInfoObject = NotNullMergeTreeObject(attachmentInfoNode);
            var newFolder = new MergeResultTreeNode(folderObject, parent) {Name = folderObject.Name};
            var newAttachmentInfoFolder = new MergeResultTreeNode(attachmentInfoObject, attachmentInfoParent) {Name = attachmentInfoObject.Name};
            // Every attachment must have an info entry of the same name, ignoring case; otherwise
            // First throws InvalidOperationException.
            foreach (IMergeTreeNode child in mergeTreeNode.ChildNodes)
            {
                var attachmentInfo = attachmentInfoNode.ChildNodes.First(a =>
                    a.Name.Equals(child.Name, StringComparison.InvariantCultureIgnoreCase));
                ResolveConflictAttachment(child, newFolder, attachmentInfo, newAttachmentInfoFolder);
            }
            return newFolder;
        }

        private void ResolveConflictAttachment(IMergeTreeNode mergeTreeNode, MergeResultTreeNode parent, IMergeTreeNode attachmentInfoNode,
            MergeResultTreeNode attachmentInfoParent)
        {
            if (mergeTreeNode.IsInConflict())
            {
                // Author names become file-name-safe suffixes, with invalid characters replaced by
                // underscores.
                var branchUserName = LongPath.ReplaceInvalidFileNameChars(attachmentInfoNode.Root.Branch.Author, "_");
                var remoteUserName = LongPath.ReplaceInvalidFileNameChars(attachmentInfoNode.Root.Remote.Author, "_");
                // When both authors give the same suffix, the remote one gets "_2" appended so the
                // two copies differ, e.g. "user" and "user" become "user" and "user_2".
                if (remoteUserName == branchUserName)
                {
                    remoteUserName = string.Format("{0}_2", branchUserName);
                }

                // Both folders are split with the same suffixes, so each renamed attachment gets
                // an info entry of the same name, which the sanity check then confirms.
                var attachmentNodes = MakeBranches(mergeTreeNode, parent, branchUserName, remoteUserName);

                var newAttachmentInfoNodes = MakeBranches(attachmentInfoNode, attachmentInfoParent, branchUserName, remoteUserName);
                AttachmentSanityCheck(attachmentNodes, newAttachmentInfoNodes);
            }
            else
            {
                // A result named like the null node means the attachment was removed, so its info
                // entry is not written either.
                var mergeResultTreeNode = SimpleMergeWithSignature(mergeTreeNode, parent);
                if (mergeResultTreeNode.Name == NullMergeResultTreeNode.Id)
                    return;
                // An info entry in conflict is merged by the resolver instead of being split into
                // renamed copies like the attachment.
                if (!attachmentInfoNode.IsInConflict()) SimpleMergeWithSignature(attachmentInfoNode, attachmentInfoParent);
                else
                {
                    ResolveAttachmentInfoWithResolver(attachmentInfoNode, attachmentInfoParent);
                }
            }
            
        }

        /// <summary>
        /// Throws unless both lists have the same count and every attachment name occurs among the
        /// info names; here the names are compared exactly, with case.
        /// </summary>
        private static void AttachmentSanityCheck(IReadOnlyList<IMergeResultTreeNode> newNodes, IReadOnlyList<IMergeResultTreeNode> newAttachmentInfoNodes)
        {
            if (!(newNodes.Count == newAttachmentInfoNodes.Count))
            {
                throw new Exception("Ошибка при mege. Не совпали папки аттачментов и аттачментИнфо.");
            }
            foreach (var mergeResultTreeNode in newNodes)
            {
                if (newAttachmentInfoNodes.All(a => a.Name != mergeResultTreeNode.Name))
                {
                    throw new Exception("Ошибка при mege. Не совпали папки аттачментов и аттачментИнфо.");
                }
            }
        }

        /// <summary>
        /// Returns the first side whose id is not the null id, in the order local (Branch), remote,
        /// origin, and throws when all three are null.
        /// </summary>
        private static IMergeTreeObject NotNullMergeTreeObject(IMergeTreeNode mergeTreeNode)
        {
            if (mergeTreeNode.Branch.Id != NullMergeTreeObject.NullMergeTreeObjectId)
            {
                return mergeTreeNode.Branch;
            }
            else if (mergeTreeNode.Remote.Id != NullMergeTreeObject.NullMergeTreeObjectId)
            {
                return mergeTreeNode.Remote;
            }
            else if (mergeTreeNode.Origin.Id != NullMergeTreeObject.NullMergeTreeObjectId)
                return mergeTreeNode.Origin;
            else
                throw new NotImplementedException("Ошибка при merge. Не найдена не null папка для мерджа.");
        }

        private IMergeResultTreeNode ResolveNonAttachmentConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent,
            IMergeTreeNode attachmentInfoNode, IMergeResultTreeNode attachmentInfoParent)
        {
            // A null-node result means the attachments folder is gone; the info folder is then
            // left unmerged and the caller receives null.
            var mergeResultTreeNode = SimpleMergeWithSignature(mergeTreeNode, parent);
            if (mergeResultTreeNode.Name == NullMergeResultTreeNode.Id)
            {
                return null;
            }
            //Если папка не в конфликте, то просто кладем результат
            if (!attachmentInfoNode.IsInConflict())
                SimpleMergeWithSignature(attachmentInfoNode, attachmentInfoParent);
            else
            {
                // A conflicting info folder is rebuilt entry by entry with the resolver.
                ResolveAttachmentInfo(attachmentInfoNode, attachmentInfoParent);
            }
            return mergeResultTreeNode;
        }

        private static IMergeResultTreeNode SimpleMergeWithSignature(
            IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {
            // The signature folder is merged alongside the node so that every merged object keeps
            // its signature; only the node's result is returned.
            var mergeResultTreeNode = SimpleMerger.Instance.ResolveConflict(mergeTreeNode, parent);
            SimpleMerger.Instance.ResolveConflict(mergeTreeNode.SignatureFolder, parent.SignatureFolder);
            return mergeResultTreeNode;
        }

        private void ResolveAttachmentInfo(IMergeTreeNode attachmentInfoNode, IMergeResultTreeNode attachmentInfoParent)
        {
            // The rebuilt folder takes its object from the first side that exists, but keeps the
            // node's own name.
            var mergeTreeObject = NotNullMergeTreeObject(attachmentInfoNode);
            var newFolder = new MergeResultTreeNode(mergeTreeObject, attachmentInfoParent) { Name = attachmentInfoNode.Name };

            // Only a directory node has entries to resolve; for any other node the new folder
            // stays empty.
            if (attachmentInfoNode.IsNodeDirectory() == MergeHelper.NodeDirectoryStatus.Directory)
                foreach (var attachment in attachmentInfoNode.ChildNodes)
                    ResolveAttachmentInfoWithResolver(attachment, newFolder);
        }

        private void ResolveAttachmentInfoWithResolver(IMergeTreeNode attachment, MergeResultTreeNode parent)
        {
            bool hasLocal, hasRemote, hasOrigin;
            // Each side is read as JSON; a side that is missing yields null and a false flag.
            Attachment local = DeserializeObject<Attachment>(attachment.Branch, out hasLocal);
            Attachment remote = DeserializeObject<Attachment>(attachment.Remote, out hasRemote);
            Attachment origin = DeserializeObject<Attachment>(attachment.Origin, out hasOrigin);
            // An entry deleted on either side stays deleted, as its attachment does.
            if (hasOrigin && (!hasLocal || !hasRemote)) return;

            // The cases that reach here are all three sides present, or no origin with one or both
            // sides added.
            var resolved = attachmentInfoResolver.Resolve(hasLocal, local, hasOrigin, origin, hasRemote, remote);

            // The resolved entry is stored as UTF-8 JSON under the original entry name.
            var json = JsonConvert.SerializeObject(resolved);
            var data = System.Text.Encoding.UTF8.GetBytes(json);
            var mergeTreeObject = new NewMergeTreeObject(attachment.Name, data);
            new MergeResultTreeNode(mergeTreeObject, parent);

            // The signature is computed over the same bytes just stored and is put under the same
            // name in the parent's signature folder, so the entry and its signature stay paired.
            var signature = cryptography.Sign(new ByteArrayStreamSource(data));
            var signatureMergeTreeObject = new NewMergeTreeObject(attachment.Name, signature);
            new MergeResultTreeNode(signatureMergeTreeObject, parent.SignatureFolder);
        }

        private static T DeserializeObject<T>(IMergeTreeObject mergeTreeObject, out bool exists)
            where T : new()
        {
            var result = default(T);
            // Whether a side exists is decided by the null id, not by its content.
            exists = mergeTreeObject.Id != NullMergeTreeObject.NullMergeTreeObjectId;
            if (exists)
            {
                using (var stream = mergeTreeObject.GetStream())
                {
                    // For a reference type such as Attachment, a new instance is created to be
                    // populated; for a value type, default(T) is used.
                    result = (default(T) == null) == false ? default(T) : new T();
                    JsonSerializerExt.PopulateViaConverter(result, stream, new JsonSerializerSettings());
                }
            }
            return result;
        }

        private List<IMergeResultTreeNode> MakeBranches(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent,
            string branchUserName, string remoteUserName)
        {
            // Capacity for the origin, local and remote copies, each added only if that side
            // exists.
            var result = new List<IMergeResultTreeNode>(3);
            var name = mergeTreeNode.Name;

            // The origin copy keeps the plain name, while the local and remote copies get the
            // author suffix, e.g. "a.txt" with authors "x" and "y" gives "a.txt", "a(x).txt" and
            // "a(y).txt".
            var originName = name;
            var localName = AttachmentRename(name, branchUserName);
            var remoteName = AttachmentRename(name, remoteUserName);

            var signatureParent = parent.SignatureFolder;
            var signatureNode = mergeTreeNode.SignatureFolder;
            
            // Each copy is mirrored by a node with the same name in the signature folder, taken
            // from the matching side of the signature node.
            if (mergeTreeNode.Origin.Id != NullMergeTreeObject.NullMergeTreeObjectId)
            {
                var origin = new MergeResultTreeNode(mergeTreeNode.Origin, parent) { Name = originName };
                new MergeResultTreeNode(signatureNode.Origin, signatureParent) { Name = originName };
                result.Add(origin);
            }

            if (mergeTreeNode.Branch.Id != NullMergeTreeObject.NullMergeTreeObjectId)
            {
                var local = new MergeResultTreeNode(mergeTreeNode.Branch, parent) { Name = localName };
                new MergeResultTreeNode(signatureNode.Branch, signatureParent) { Name = localName };
                result.Add(local);
            }

            if (mergeTreeNode.Remote.Id != NullMergeTreeObject.NullMergeTreeObjectId)
            {
                var remote = new MergeResultTreeNode(mergeTreeNode.Remote, parent) { Name = remoteName };
                new MergeResultTreeNode(signatureNode.Remote, signatureParent) { Name = remoteName };
                result.Add(remote);
            }
            
            return result;
        }

        /// <summary>
        /// Переименовывает вложение добавляя приписку.
        /// </summary>
        /// <param name="attachmentName">Исходное имя вложения</param>
        /// <param name="soltavelId">Айди SoltaVel. В результате имя вложения будет содержать приписку с этим id.</param>
        /// <returns>Новое название</returns>
        public static string AttachmentRename(string attachmentName, string soltavelId)
        {
            // For example, "report.pdf" with id "u1" gives "report(u1).pdf". A name without an
            // extension, such as "notes", gives "notes(u1)", and only in that case is any
            // directory part kept.
            var name = Path.GetFileNameWithoutExtension(attachmentName);
            var extension = Path.GetExtension(attachmentName);
            if(string.IsNullOrEmpty(extension))
                return string.Format("{0}({1})", attachmentName, soltavelId);
            return string.Format("{0}({1}){2}", name, soltavelId, extension);
        }

        /// <inheritdoc />
        public bool AcceptsFolder(string key)
        {
            // Claims both the attachments and attachmentinfo folders, compared exactly with case,
            // unlike the case-insensitive lookups during merge.
            return key == AttachmentsCollection.AttachmentInfoFolder || key == AttachmentsCollection.AttachmentsFolder;
        }
    }
}
