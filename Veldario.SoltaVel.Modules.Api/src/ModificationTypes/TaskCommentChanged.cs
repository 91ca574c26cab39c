/*
 * Records a change of a task's comment as a modification whose PropertyChangedAttribute holds the
 * old and new text.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class TaskCommentChanged : ModificationTypeBase, IModificationType
    {
        public Modification Create(string taskName, string oldComment, string newComment)
        {
            var result = new Modification
                             {
                                 TypeId = this.TypeId
                             };

            // The task name goes into the Property slot, so TaskCommentChangedViewModel exposes it
            // as Property rather than as a separate task field.
            result.Data.Value = new PropertyChangedAttribute { Property = taskName, From = oldComment, To = newComment };

            return result;
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new TaskCommentChangedViewModel(modification);
        }
    }
}
