/*
 * Folder for a file's Component items: it builds ComponentCollection instances and rebuilds a
 * component when versions conflict during a merge. The conflict code picks one version as a
 * template, checking remote first, then branch, then origin. It copies that version's identity
 * fields into a new Component. A non-null Data payload is merged by an IConflictResolver<T> taken
 * from the Autofac container, where T is the runtime type of the template's Data.
 */
using System;
using Veldario.SoltaVel.Api.Merge;
using Autofac;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Components folder
    /// </summary>
    public class ComponentFolder : BaseFolder<Component>
    {
        public ComponentFolder(IIdGenerator<Component> idGenerator, ISignCryptography signCryptography, IContainer container)
            : base(idGenerator, signCryptography, container)
        {
        }

        public override string Title
        {
            get { return "Компоненты дела (задачи, формы, ...)"; }
        }

        public override FileItemsCollection CreateCollection(File file)
        {
            // Passes this folder and its IdGenerator, so the collection assigns ids from the same
            // generator the folder holds.
            return new ComponentCollection(file, this, IdGenerator);
        }


        /// <summary>
        /// Each version comes with a has-flag, and those flags are handed unchanged to the data
        /// resolver.
        /// </summary>
        protected override Component ResolveFileItemConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent, bool hasBranch, Component branch, bool hasOrigin, Component origin, bool hasRemote,
            Component remote)
        {
            // Example: remote is null and branch is present, so branch becomes the template and
            // supplies RecId and ComponentTypeId.
            Component template = null;
            if (remote != null) template = remote;
            else if (branch != null) template = branch;
            else if (origin != null) template = origin;

            // If all three versions are null there is nothing to rebuild, so the call throws
            // instead of returning null.
            if (template == null)
            {
                throw new ArgumentNullException();
            }


            // With no Data there is nothing to merge, so only the identity and type fields are
            // copied from the template.
            if (template.Data == null)
            {
                return new Component()
                {
                    RecId = template.RecId,
                    Data = null,
                    ComponentTypeId = template.ComponentTypeId
                };
            }
            else
            {
                
                // The lookup depends on the concrete Data type: Data of type X asks the container
                // for IConflictResolver<X>, and Autofac throws if no such service is registered.
                var resolverValueType = typeof(IConflictResolver<>).MakeGenericType(template.Data.GetType());
                var resolver = (Veldario.SoltaVel.Api.Merge.IConflictResolver) container.Resolve(resolverValueType);
               
                
                return new Component()
                {
                    FileId = template.FileId,
                    RecId = template.RecId,

                    Data = resolver.Resolve(hasBranch, branch != null ? branch.Data : null, hasOrigin,
                        origin != null ? origin.Data : null, hasRemote, remote != null ? remote.Data : null),
                    ComponentTypeId = template.ComponentTypeId
                };
            }
        }
    }
}
