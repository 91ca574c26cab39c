/*
 * Presents a task-assignment modification for display. The TaskAssignedAttribute payload is read
 * once in the constructor, and the old and new users are converted to view models right away, so
 * From, To and Task stay fixed afterwards. Property and PropertyCaption read the payload on each
 * access.
 */
using System;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class TaskAssignedViewModel
    {
        private Modification modification;
        private readonly Func<UserInfo, UserViewModel> userVmFactory;
        private TaskAssignedAttribute data;
        private UserViewModel from;
        private UserViewModel to;
        private string task;

        public TaskAssignedViewModel(Modification modification, Func<UserInfo, UserViewModel> userVmFactory)
        {
            this.modification = modification;
            this.userVmFactory = userVmFactory;
            this.data = this.modification.Data.GetValueAs<TaskAssignedAttribute>();
            // The factory runs only for non-null users, at most once per side; a missing payload
            // or user leaves From or To null.
            this.from = data != null && data.From != null ? this.userVmFactory(data.From) : null;
            this.to = data != null && data.To != null ? this.userVmFactory(data.To) : null;
            this.task = data == null ? null : data.TaskName;
        }

        public string Property
        {
            get { return data == null ? null : data.Property; }
        }

        public string PropertyCaption
        {
            get { return data == null ? null : data.PropertyCaption; }
        }

        public UserViewModel From
        {
            get { return this.from; }
        }

        public UserViewModel To
        {
            get { return this.to; }
        }


        public string Task
        {
            get { return this.task; }
        }
    }
}
