/*
 * Exposes the old and new comment text and the Property value, which holds the task name, from a
 * PropertyChangedAttribute payload; each getter returns null when no payload was read.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class TaskCommentChangedViewModel
    {
        private readonly PropertyChangedAttribute commentChanged;

        public TaskCommentChangedViewModel(Modification modification)
        {
            this.commentChanged = modification.Data.GetValueAs<PropertyChangedAttribute>();
        }

        public string From
        {
            get { return commentChanged == null ? null : commentChanged.From; }
        }

        public string To
        {
            get { return commentChanged == null ? null : commentChanged.To; }
        }

        public string Property
        {
            get { return commentChanged == null ? null : commentChanged.Property; }
        }
    }
}
