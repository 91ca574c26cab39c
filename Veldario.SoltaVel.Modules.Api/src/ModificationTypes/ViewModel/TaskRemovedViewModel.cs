using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class TaskRemovedViewModel
    {
        private readonly Modification modification;
        private RemovedTaskAttribute taskCreated;

        public TaskRemovedViewModel(Modification modification)
        {
            this.modification = modification;
            taskCreated = modification.Data.GetValueAs<RemovedTaskAttribute>();
        }

        public string Title
        {
            get { return taskCreated == null ? null : taskCreated.Title; }
        }
    }
}
