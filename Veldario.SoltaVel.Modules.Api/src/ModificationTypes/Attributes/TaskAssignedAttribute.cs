/*
 * Describes a task assignment change: the task name, the changed property with its display
 * caption, and the UserInfo before (From) and after (To). Each member is a plain settable property
 * with no validation, so any of them may be null unless the creator sets it.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
    public class TaskAssignedAttribute
    {
        private string property;
        private string taskName;
        private string propertyCaption;
        private UserInfo from;
        private UserInfo to;

        public string Property
        {
            get { return this.property; }
            set { this.property = value; }
        }

        public string TaskName
        {
            get { return this.taskName; }
            set { this.taskName = value; }
        }

        public string PropertyCaption
        {
            get { return this.propertyCaption; }
            set { this.propertyCaption = value; }
        }

        public UserInfo From
        {
            get { return this.from; }
            set { this.from = value; }
        }

        public UserInfo To
        {
            get { return this.to; }
            set { this.to = value; }
        }
    }
}
