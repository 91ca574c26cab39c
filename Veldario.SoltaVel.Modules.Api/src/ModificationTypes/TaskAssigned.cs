/*
 * Records the reassignment of a user-valued task property as a modification carrying the task
 * name, property key, caption and the old and new users. The user view-model factory given to the
 * constructor is passed to every TaskAssignedViewModel, which uses it to turn the stored users
 * into display models.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class TaskAssigned : ModificationTypeBase, IModificationType
    {
        private readonly Func<UserInfo, UserViewModel> userVmFactory;

        public TaskAssigned(Func<UserInfo, UserViewModel> userVmFactory)
        {
            this.userVmFactory = userVmFactory;
        }

        public Modification Create(string taskName, string property, string propertyCaption, UserInfo oldValue, UserInfo newValue)
        {
            var result = new Modification
            {
                TypeId = this.TypeId
            };

            // Either user may be null; the view model then leaves that side empty.
            result.Data.Value = new TaskAssignedAttribute { Property = property, PropertyCaption = propertyCaption, From = oldValue, To = newValue, TaskName = taskName };

            return result;
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new TaskAssignedViewModel(modification, userVmFactory);
        }
    }
}
