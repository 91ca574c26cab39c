using System;
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>
    /// A plug-in's task component for the example: a component's tasks are kept in its Data, each task known by the
    /// component's full id and its number.
    /// </summary>
    public class HostTaskComponent : ITaskComponent
    {
        public string RecId => "example-tasks";

        public string Title => "Задачи";

        public FileTemplateComponent BuildFileTemplateComponent(string recId) => new FileTemplateComponent { RecId = recId, TypeId = RecId };

        public Component CreateComponentByTemplate(File file, FileTemplateComponent templateComponent) => new Component { Data = new HostTaskList() };

        public IViewModel GetFileTemplateComponentViewModel(FileTemplateComponent component) => null;

        public IEnumerable<ITask> GetTasks(Component component) => ((HostTaskList)component.Data).Tasks;

        public ComponentElementViewModelBase GetTaskViewModel(Component component, ITask task) => new HostTaskViewModel(component, (HostTask)task);

        /// <summary>Adds a task to a component of a file.</summary>
        public HostTask AddTask(Component component, string title, UserInfo performer = null)
        {
            var tasks = ((HostTaskList)component.Data).Tasks;
            var task = new HostTask { FullRecId = component.GetFullRecId() + "/" + (tasks.Length + 1), Title = title, CreateDate = DateTime.UtcNow, Performer = performer };
            component.Data = new HostTaskList { Tasks = tasks.Concat(new[] { task }).ToArray() };
            return task;
        }
    }
}
