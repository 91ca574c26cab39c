/*
 * Builds a modification whose data holds the changed attachment's name. GetViewModel ignores the
 * file and passes null as the view model's second argument.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
	/// <summary>Изменён файл вложения</summary>
	public class AttachmentModified : ModificationTypeBase, IModificationType
	{
		public Modification Create(string name)
		{
			var modification = new Modification {TypeId = TypeId};
			modification.Data.Value = new AttachmentModifyAttribute
			                          {
				                          Name = name
			                          };
			return modification;
		}

		public object GetViewModel(Modification modification, File file)
		{
			return new AttachmentModifyViewModel(modification, null);
		}
	}
}
