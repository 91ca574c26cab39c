/*
 * Reads the removed-task record from a modification's data once, in the constructor, and exposes
 * its title for display.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class TaskRemovedViewModel
    {
        private readonly Modification modification;
        private RemovedTaskAttribute taskRemoved;

        public TaskRemovedViewModel(Modification modification)
        {
            this.modification = modification;
            taskRemoved = modification.Data.GetValueAs<RemovedTaskAttribute>();
        }

        public string Title
        {
            // Null when no removed-task record could be read from the modification data.
            get { return taskRemoved == null ? null : taskRemoved.Title; }
        }
    }
}
