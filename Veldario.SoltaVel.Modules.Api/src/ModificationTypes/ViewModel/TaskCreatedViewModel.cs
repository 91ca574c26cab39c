/*
 * Reads the CreatedTaskAttribute from a modification's data once, at construction, and exposes its
 * Title. Title is null when GetValueAs yields null; this is the read side of TaskCreated.Create.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class TaskCreatedViewModel
    {
        private readonly Modification modification;
        private CreatedTaskAttribute taskCreated;

        public TaskCreatedViewModel(Modification modification)
        {
            this.modification = modification;
            taskCreated = modification.Data.GetValueAs<CreatedTaskAttribute>();
        }

        public string Title
        {
            get { return taskCreated == null ? null : taskCreated.Title; }
        }
    }
}
