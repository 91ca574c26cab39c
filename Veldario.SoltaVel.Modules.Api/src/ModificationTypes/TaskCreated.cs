/*
 * Builds a task-creation modification that holds the title in a CreatedTaskAttribute under this
 * type's TypeId, and wraps it in TaskCreatedViewModel; the file argument of GetViewModel is not
 * used.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class TaskCreated : ModificationTypeBase, IModificationType
    {
        public Modification Create(string title)
        {
            var modification = new Modification
            {
                TypeId = TypeId
            };
            // The title is stored unchanged, null included.
            modification.Data.Value = new CreatedTaskAttribute
            {
                Title = title
            };
            return modification;
        }

        public object GetViewModel(Modification modification, Entities.File file)
        {
            return new TaskCreatedViewModel(modification);
        }
    }
}
