/*
 * Builds a modification whose data stores entryId as the attachment Name. GetViewModel wraps the
 * modification and ignores the file.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
	/// <summary>Добавлен файл вложения</summary>
	public class AttachmentAdd : ModificationTypeBase, IModificationType
	{
		public Modification Create(string entryId)
		{
			var modification = new Modification { TypeId = TypeId };
			modification.Data.Value = new AttachmentAddAttribute
			{
				Name = entryId
			};
			return modification;
		}

		public object GetViewModel(Modification modification, File file)
		{
			return new AttachmentAddViewModel(modification);
		}
	}
}
