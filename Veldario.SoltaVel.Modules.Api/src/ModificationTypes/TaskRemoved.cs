/*
 * Creates a modification for a removed task, tagged with this type's TypeId and holding the title
 * in a RemovedTaskAttribute; GetViewModel turns it into a TaskRemovedViewModel.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class TaskRemoved : ModificationTypeBase, IModificationType
    {
        public Modification Create(string title)
        {
            var result = new Modification()
            {
                TypeId = this.TypeId
            };

            result.Data.Value = new RemovedTaskAttribute { Title = title };

            return result;
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new TaskRemovedViewModel(modification);
        }
    }
}
