/*
 * Builds a modification whose data names the participant by user name and id together with the
 * file title. GetViewModel ignores the file and passes null as the view model's second argument.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
	/// <summary>Добавление участника к делу</summary>
	public class AddParticipantModified : ModificationTypeBase, IModificationType
	{
		public Modification Create(string fileTitle, string userName, string userId)
		{
			var modification = new Modification {TypeId = this.TypeId};
			modification.Data.Value = new ParticipantModifyAttribute
			                          {
				                          UserName = userName,
				                          FileTitle = fileTitle,
				                          UserId = userId
			                          };
			return modification;
		}

		public object GetViewModel(Modification modification, File file)
		{
			return new AddParticipantModifiedViewModel(modification,
				null);
		}
	}
}
