using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Entities.Components
{
    /// <summary>
    /// A component that holds tasks; the plug-in hands it in.
    /// </summary>
    public interface ITaskComponent : IFileComponent
    {
        IEnumerable<ITask> GetTasks(Component component);

        ComponentElementViewModelBase GetTaskViewModel(Component component, ITask task);
    }
}
