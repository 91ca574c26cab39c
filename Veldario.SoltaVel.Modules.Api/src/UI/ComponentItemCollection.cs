/*
 * Builds the attachment, form and task view models of one component lazily, by casting its
 * FileComponent plugin to the interface for each kind. When the plugin does not implement a kind,
 * that kind gets an empty array. Each list is computed on first read and then kept, so later
 * changes to the component stay invisible; callers create a new collection to refresh, as
 * RelatedItemsViewModel.Reset does.
 */
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class ComponentItemCollection
        {
            /// <summary>
            /// Must not be null, since every builder reads its FileComponent.
            /// </summary>
            private readonly Component _component;
            private IEnumerable<FileItemViewModelBase> _cacheAttachments;
            private IEnumerable<ComponentElementViewModelBase> _cacheForms;
            private IEnumerable<ComponentElementViewModelBase> _cacheTasks;

            public ComponentItemCollection(Component component)
            {
                _component = component;
            }

            public IEnumerable<FileItemViewModelBase> AttachmentViewModels
            {
                // The cache test is a null check, so a plugin that returns null is asked again on
                // the next read.
                get { return _cacheAttachments ?? (_cacheAttachments = GetAttachmentViewModels()); }
            }

            public IEnumerable<ComponentElementViewModelBase> FormViewModels
            {
                get { return _cacheForms ?? (_cacheForms = GetFormViewModels()); }
            }

            public IEnumerable<ComponentElementViewModelBase> TaskViewModels
            {
                get { return _cacheTasks ?? (_cacheTasks = GetTaskViewModels()); }
            }

            private IEnumerable<FileItemViewModelBase> GetAttachmentViewModels()
            {
                var attachmentComponent = _component.FileComponent as IAttachmentComponent;
                // The empty array is typed ComponentElementViewModelBase, and array covariance
                // lets it stand in for a FileItemViewModelBase sequence.
                return attachmentComponent == null ? new ComponentElementViewModelBase[] {} : attachmentComponent.GetAttachViewModels(_component);
            }

            private IEnumerable<ComponentElementViewModelBase> GetFormViewModels()
            {
                var formComponent = _component.FileComponent as IFormComponent;
                return formComponent == null ? new ComponentElementViewModelBase[] { } : formComponent.GetFormViewModels(_component);
            }

            private IEnumerable<ComponentElementViewModelBase> GetTaskViewModels()
            {
                var taskComponent = _component.FileComponent as ITaskComponent;
                // The Select is deferred, so the cached value is a query: each enumeration of
                // TaskViewModels calls GetTaskViewModel again and builds new view models.
                return taskComponent == null
                           ? new ComponentElementViewModelBase[]{}
                           : taskComponent.GetTasks(_component).Select(task => taskComponent.GetTaskViewModel(_component, task));
            }
        


}
}
