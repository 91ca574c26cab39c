/*
 * Provides the folder behaviour for one item type T: it names the folder, creates empty items and
 * collections, and merges items during synchronisation. A merge-tree node is routed by
 * ResolveConflict. Directories are rebuilt recursively, and files are handed to
 * ResolveChildNodeConflict. For a file in conflict, the origin, remote and branch versions are
 * each deserialized from JSON. They go through ResolveFileItemConflict, which by default uses a
 * resolver taken from the container. The merged item is written back as UTF-8 JSON with a
 * signature beside it. Files not in conflict go to SimpleMerger. The stream overload of
 * ResolveConflict runs the same three-way resolution without any tree.
 */
using System;
using System.Text;
using Autofac;
using NLog;
using Veldario.SoltaVel.Api.Merge;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Merge;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api
{
    public class BaseFolder<T> : IFileFolder, IConflictResolver where T : FileItem
    {
        /// <summary>
        /// Passed to every collection this folder creates, so items can be given identifiers there.
        /// </summary>
        private readonly IIdGenerator<T> idGenerator;
        /// <summary>
        /// Signs the exact UTF-8 bytes of each merged item, so the signature matches the stored
        /// content.
        /// </summary>
        private readonly ISignCryptography signCryptography;

        private readonly ContainerBuilder containerBuilder;
        /// <summary>
        /// Read only by ResolveFileItemConflict, to look up the resolver for T.
        /// </summary>
        protected IContainer container;

        public BaseFolder(IIdGenerator<T> idGenerator, ISignCryptography signCryptography, IContainer container)
        {
            this.idGenerator = idGenerator;
            this.signCryptography = signCryptography;
            this.container = container;
        }

        /// <summary>
        /// Defaults to the simple type name of T. For example, a T named Note is stored in a folder
        /// named "Note".
        /// </summary>
        public virtual string FolderName { get { return typeof(T).Name; } }

        public virtual string Title { get { return FolderName; } }

        public IIdGenerator<T> IdGenerator { get { return idGenerator; } }


        #region IFileFolder Members

        public virtual FileItemsCollection CreateCollection(File file)
        {
            return new FileItemsCollection<T>(file, this, IdGenerator);
        }

        public FileItem CreateItem()
        {
            // T must have a public parameterless constructor; without one, Activator throws at run
            // time.
            return Activator.CreateInstance<T>();
        }


        /// <summary>
        /// Uses exact, case-sensitive string equality, so "note" does not match a folder named
        /// "Note".
        /// </summary>
        public bool AcceptsFolder(string name)
        {
            return name == FolderName;
        }

        #endregion

        #region IConflictResolver Members

        /// <summary>
        /// A conflicting file is rebuilt from its three deserialized sides. The merged JSON is then
        /// stored as a new node under parent, and its signature is stored under
        /// parent.SignatureFolder. The merged node is returned, not the signature.
        /// </summary>
        public IMergeResultTreeNode ResolveChildNodeConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {
            if (ExtensionMethods.IsInConflict(mergeTreeNode))
            {
                var originObject = RestoreFileItem(mergeTreeNode.Origin, out var hasOrigin);
                var remoteObject = RestoreFileItem(mergeTreeNode.Remote, out var hasRemote);
                var branchObject = RestoreFileItem(mergeTreeNode.Branch, out var hasBranch);
                // Each side passes a presence flag as well as its object. A side with an Id but no
                // stream is present with a null value.
                var nodeObject = ResolveFileItemConflict(mergeTreeNode, parent, hasBranch, branchObject, hasOrigin, originObject, hasRemote, remoteObject);

                // These bytes are reused for signing below, so the content and the signature come
                // from the same serialization.
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(nodeObject));

                var result = new MergeResultTreeNode(
                    new NewMergeTreeObject(mergeTreeNode.Name, bytes), parent);

                // Constructing the node attaches the signature beside the result, under the
                // parent's signature folder.
                new MergeResultTreeNode(
                    new NewMergeTreeObject(mergeTreeNode.Name, 
                        signCryptography.Sign(new ByteArrayStreamSource(bytes))), parent.SignatureFolder);
                return result;
            }


            // For a node without conflicts, the item and its signature are merged separately by
            // SimpleMerger. Only the item's result node is returned.
            var resolvedNode = SimpleMerger.Instance.ResolveConflict(mergeTreeNode, parent);
            SimpleMerger.Instance.ResolveConflict(mergeTreeNode.SignatureFolder, parent.SignatureFolder);

            return resolvedNode;
        }


        /// <summary>
        /// Derived folders may override this to merge T without a container-registered resolver. By
        /// default a Veldario.SoltaVel.Api.Merge.IConflictResolver&lt;T&gt; must be registered, or
        /// Resolve throws.
        /// </summary>
        protected virtual T ResolveFileItemConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent, bool hasBranch, T branch, bool hasOrigin, T origin, bool hasRemote, T remote)
        {
            var resolver = container.Resolve<Veldario.SoltaVel.Api.Merge.IConflictResolver<T>>();
            return resolver.Resolve(hasBranch, branch, hasOrigin, origin, hasRemote, remote);
        }

        /// <summary>
        /// Three-way merge of one item stored as JSON; a null stream counts as an absent side. The
        /// result is written back as UTF-8 JSON.
        /// </summary>
        public System.IO.Stream ResolveConflict(string filename, System.IO.Stream localStream, System.IO.Stream originStream, System.IO.Stream remoteStream)
        {
            var local = RestoreFileItem(localStream);
            var origin = RestoreFileItem(originStream);
            var remote = RestoreFileItem(remoteStream);
            // Here there is no tree, so mergeTreeNode and parent are null. Overrides of
            // ResolveFileItemConflict must handle that case. A side counts as present only when
            // its item deserialized to a non-null value.
            var result = ResolveFileItemConflict(null, null, local != null, local, origin != null, origin, remote != null, remote);
            return new System.IO.MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result)));
        }

        /// <summary>
        /// A null stream stands for an absent side. The stream is not disposed here; that stays
        /// with the caller.
        /// </summary>
        private T RestoreFileItem(System.IO.Stream stream)
        {
            if (stream == null) return null;
            var result = CreateItem();
            result.PopulateViaConverter(stream, new JsonSerializerSettings());
            return (T) result;
        }

        public IMergeResultTreeNode ResolveConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {     
            // Anything that is neither a directory nor a file ends up in the
            // ArgumentOutOfRangeException below.
            switch (MergeHelper.IsNodeDirectory(mergeTreeNode))
            {
                case MergeHelper.NodeDirectoryStatus.Directory:
                    return ResolveDirectoryConflict(mergeTreeNode, parent);
                case MergeHelper.NodeDirectoryStatus.File:
                    return ResolveChildNodeConflict(mergeTreeNode, parent);
            }
          
            throw new ArgumentOutOfRangeException();
        }

        private IMergeResultTreeNode ResolveDirectoryConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {
            MergeResultTreeNode result;
            // The directory node is taken from the first side with a non-empty Id: origin, then
            // branch, then remote. For example, a directory with no origin Id that exists on the
            // branch keeps the branch object.
            if (!string.IsNullOrEmpty(mergeTreeNode.Origin.Id))
            {
                result = new MergeResultTreeNode(mergeTreeNode.Origin, parent);
            }
            else if (!string.IsNullOrEmpty(mergeTreeNode.Branch.Id))
            {
                result = new MergeResultTreeNode(mergeTreeNode.Branch, parent);
            }
            else
            {
                result = new MergeResultTreeNode(mergeTreeNode.Remote, parent);
            }

            foreach (var mergeTreeNodeChildNode in mergeTreeNode.ChildNodes)
            {
                // Children are resolved into the new result node, so the whole subtree is rebuilt
                // under it depth first.
                ResolveConflict(mergeTreeNodeChildNode, result);
            }

            return result;
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger(); 
        /// <summary>
        /// hasObject reflects only whether the side has an Id, set before the stream is read.
        /// Deserialization failures are logged, then rethrown as ApplicationException with the
        /// original as inner exception.
        /// </summary>
        private T RestoreFileItem(IMergeTreeObject mergeTreeObject, out bool hasObject)
        {
            try
            {
                if (!string.IsNullOrEmpty(mergeTreeObject.Id))
                {
                    hasObject = true;

                    using (var stream = mergeTreeObject.GetStream())
                    {
                        if (stream == null) return null;
                        var result = CreateItem();
                        result.PopulateViaConverter(stream, new JsonSerializerSettings());
                        return (T) result;
                    }
                }

                hasObject = false;
                return null;
            }
            catch (Exception exception)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.ErrorException($"Ошибка при попытке загрузить значение для смешивания {mergeTreeObject}", exception);
                }
                throw new ApplicationException($"Ошибка при попытке загрузить значение для смешивания {mergeTreeObject}", exception);
            }
        }

        #endregion
    }
}
