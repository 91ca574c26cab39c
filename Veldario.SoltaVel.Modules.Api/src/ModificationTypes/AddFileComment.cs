/*
 * Builds a modification whose TypeId is this class's full name and whose data holds the file title
 * and the comment message. GetViewModel wraps the modification in its view model and ignores the
 * file.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
	/// <summary>Добавление комментария к делу</summary>
	public class AddFileComment : ModificationTypeBase, IModificationType
	{
		public Modification Create(string fileTitle, string message)
		{
			var modification = new Modification {TypeId = TypeId};
			modification.Data.Value = new AddFileCommentAttribute
			                          {
				                          FileTitle = fileTitle, Message = message
			                          };
			return modification;
		}

		public object GetViewModel(Modification modification, File file)
		{
			return new AddFileCommentViewModel(modification);
		}
	}
}
