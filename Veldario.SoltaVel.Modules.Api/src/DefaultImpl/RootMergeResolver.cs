/*
 * Merges the root of a three-way merge tree (branch, origin, remote) into a result tree with a
 * parallel signature folder. SimpleMerger copies an unconflicted root as a whole. Otherwise each
 * child is routed by name: unconflicted ones go to SimpleMerger with their signature entry,
 * _file.json is merged as FileCommonInfo JSON and signed again, and names known to the folder
 * collection go to that folder's resolver. The other IConflictResolver members throw
 * NotSupportedException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Veldario.SoltaVel.Api.Merge;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Merge;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class RootMergeResolver : IConflictResolver
	{
		private readonly IFileFolderCollection folderCollection;
		private readonly ISignCryptography cryptography;
		private readonly IConflictResolver<FileCommonInfo> jsonConflictResolver;
	    private readonly IConflictResolver<Attachment> attachmentResolver;
	    private readonly LogRecord logRecord;
		/// <summary>
		/// Keyed by FolderName. The constructor's Add throws if two folders share a name.
		/// </summary>
		private readonly Dictionary<string, IFileFolder> folderDictionary;
		private readonly Dictionary<string, BaseMergeVisitor> knownVisitors;
		/// <summary>
		/// Children with these names are skipped by the root loop.
		/// </summary>
		private readonly List<string> prohibitedNames = new List<string>
		                                                           {
		                                                               AttachmentsCollection.AttachmentInfoFolder,
		                                                               "signature"
		                                                           };
		private readonly IConflictResolver simpleResolver = SimpleMerger.Instance;

		public RootMergeResolver(IFileFolderCollection folderCollection, ISignCryptography cryptography, IConflictResolver<FileCommonInfo> jsonConflictResolver, 
		        IConflictResolver<Attachment> attachmentResolver, LogRecord logRecord)
		{
			this.folderCollection = folderCollection;
			this.cryptography = cryptography;
			this.jsonConflictResolver = jsonConflictResolver;
		    this.attachmentResolver = attachmentResolver;
		    this.logRecord = logRecord;
		    folderDictionary = new Dictionary<string, IFileFolder>(folderCollection.Count());
            
			foreach (var folder in folderCollection)
			{
				folderDictionary.Add(folder.FolderName, folder);
			}
		}

		public IMergeResultTreeNode Visit(IMergeTreeNode src)
		{
            var root = new MergeResultTreeNode(src.Branch, null );
            IMergeResultTreeNode result;
		    if (!src.IsInConflict())
		    {
		        result = simpleResolver.ResolveConflict(src, root);
		    }
		    else
		    {
		        // Created with root as parent under the name signature. It receives the signature
		        // entries of unconflicted children.
		        var signaturePackage = new MergeResultTreeNode(src.MainSignatureFolder.Branch, root) { Name = "signature" };
		        foreach (var child in src.ChildNodes.Where(x => !this.prohibitedNames.Contains(x.Name)))
		        {
		            // The attachments folder, matched case-insensitively, never takes this path
		            // even when unchanged, so it falls through to the later checks. A blank name
		            // is handled like an unconflicted child. For example, an unconflicted child
		            // named readme is copied, while an unconflicted attachments folder is passed
		            // on.
		            if ((!child.IsInConflict()
		                || string.IsNullOrWhiteSpace(child.Name))
		                && !child.Name.Equals(AttachmentsCollection.AttachmentsFolder, System.StringComparison.InvariantCultureIgnoreCase))
		            {
		                simpleResolver.ResolveConflict(child, root);
		                // First throws if the main signature folder has no entry with exactly the
		                // child's name.
		                simpleResolver.ResolveConflict(src.MainSignatureFolder.ChildNodes.First(a => a.Name == child.Name), signaturePackage);
		            }
		            else if (child.Name.Equals("_file.json", System.StringComparison.InvariantCultureIgnoreCase))
		            {
		                ResolveJson(child, root);
		            }
		            else if (folderDictionary.ContainsKey(child.Name))
		            {
		                // Lookup uses the exact, case-sensitive FolderName. A conflicted child
		                // with no match throws NotSupportedException.
		                folderDictionary[child.Name].ResolveConflict(child, root);
		            }
		            else
		                throw new System.NotSupportedException();
		        }
		        result = root;
		    }
		    return result;
		}

        private void ResolveJson(IMergeTreeNode child, IMergeResultTreeNode root)
        {
            bool branchFlag, remoteFlag, originFlag;
            // Each side is read into FileCommonInfo along with a flag showing whether it exists,
            // so the resolver also learns which sides are missing.
            var branch = DeserializeObject<FileCommonInfo>(child.Branch, out branchFlag);
            var remote = DeserializeObject<FileCommonInfo>(child.Remote, out remoteFlag);
            var origin = DeserializeObject<FileCommonInfo>(child.Origin, out originFlag);
            var merge = jsonConflictResolver.Resolve(branchFlag, branch, originFlag, origin, remoteFlag, remote);
            // The new nodes attach themselves to root and to its signature folder through their
            // parent argument.
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(merge));
            new MergeResultTreeNode(new NewMergeTreeObject(child.Name, bytes), root);
            // The signature is computed over the same serialized bytes that were written to the
            // result node.
            new MergeResultTreeNode(new NewMergeTreeObject(child.Name, cryptography.Sign(new ByteArrayStreamSource(bytes))), root.SignatureFolder);
        }

        /// <summary>
        /// A side counts as missing when its Id is the null object's Id, and then default(T) is
        /// returned. For a reference type a new T is created and filled from the stream's JSON. For
        /// a value type, filling starts from default(T).
        /// </summary>
        private static T DeserializeObject<T>(IMergeTreeObject mergeTreeObject, out bool exists) where T : new()
        {
            T result = default(T);
            exists = mergeTreeObject.Id != NullMergeTreeObject.NullMergeTreeObjectId;
            if (exists)
            {
                using (var stream = mergeTreeObject.GetStream())
                {
                    result = default(T) == null ? new T() : default(T);
                    result.PopulateViaConverter(stream, new JsonSerializerSettings());
                }
            }
            return result;
        }

	    public Stream ResolveConflict(string filename, Stream localStream, Stream originStream, Stream remoteStream)
		{
			throw new System.NotSupportedException();
		}

        public void ResolveConflict(MergeTreeNodeWithSignature attachments)
        {
            throw new System.NotSupportedException();
        }
        
        public IMergeResultTreeNode ResolveConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {
            throw new System.NotSupportedException();
        }
	}
}
