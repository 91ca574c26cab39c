/*
 * Command that deletes a component from its file and commits the file; for a task component
 * holding an ITask, it first adds a TaskRemoved log record with the task's title.
 */
using System;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.ModificationTypes;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultDeleteComponentCommand : IViewModelCommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Always executable; CanExecuteChanged is never raised.
            return true;
        }

        public void Execute(object parameter)
        {
            Component component = (Component) parameter;
            // The file is taken before the component is removed and is then used to commit the
            // removal.
            File file = component.File;
            
            ProcessTaskComponent(component);
            
            file.GetComponents().Remove(component);
            file.CommitChanges();
        }

        private static void ProcessTaskComponent(Component component)
        {
            ITaskComponent taskComponent = component.FileComponent as ITaskComponent;
            if (taskComponent == null) return;
            ITask task = component.Data as ITask;
            if (task == null) return;
            component.AddLogRecord(new TaskRemoved().Create(task.Title));
        }
    }
}
