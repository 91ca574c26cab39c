/*
 * Serves as the example host's task component. BuildFileTemplateComponent tags a template with
 * this component's type id. CreateComponentByTemplate turns that template into a Component whose
 * Data is a HostTask titled by the template's string attribute, and GetTasks reads the task back
 * from Data. Task view models and attachment view models are both HostItemViewModel and share the
 * optional messenger.
 */
using System.Collections.Generic;
using System.Linq;
using Veldario.AttributeSource;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for a task plug-in (ITaskComponent, IAttachmentComponent): each component holds one HostTask, titled
    /// by the template's string attribute, and shows the file's attachments beside it.
    /// </summary>
    public class HostTaskComponent : ITaskComponent, IAttachmentComponent
    {
        private readonly IUiMessenger messenger;

        public HostTaskComponent(IUiMessenger messenger = null)
        {
            this.messenger = messenger;
        }

        public string RecId => "host-task";

        public string Title => "Задача";

        public FileTemplateComponent BuildFileTemplateComponent(string recId) => new FileTemplateComponent { RecId = recId, TypeId = RecId };

        public Component CreateComponentByTemplate(File file, FileTemplateComponent templateComponent) =>
            new Component { RecId = templateComponent.RecId, Data = new HostTask { Title = templateComponent.Attributes.GetAttribute<string>() } };

        public IViewModel GetFileTemplateComponentViewModel(FileTemplateComponent component) => null;

        /// <summary>
        /// Data that is not an ITask, null included, yields an empty sequence instead of throwing.
        /// </summary>
        public IEnumerable<ITask> GetTasks(Component component) => component.Data is ITask task ? new[] { task } : new ITask[0];

        public ComponentElementViewModelBase GetTaskViewModel(Component component, ITask task) => new HostItemViewModel(component, task.Title, messenger);

        /// <summary>
        /// ToArray builds one view model per attachment once, so enumerating the result again
        /// reuses them instead of creating new ones.
        /// </summary>
        public IEnumerable<FileItemViewModelBase> GetAttachViewModels(Component component) =>
            component.File.GetAttachments().Select(x => new HostItemViewModel(x, x.Name, messenger)).ToArray();
    }
}
