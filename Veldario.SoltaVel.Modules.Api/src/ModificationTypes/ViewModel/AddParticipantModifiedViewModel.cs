/*
 * Presents a participant-added modification as a caption plus the user name taken from its
 * ParticipantModifyAttribute payload.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
	public class AddParticipantModifiedViewModel
	{
		private readonly Modification modification;
		private readonly ParticipantModifyAttribute participantModifyAttribute;
		private readonly string caption = "Добавлен участник к делу";

		public AddParticipantModifiedViewModel(Modification modification, string caption = null)
		{
			this.modification = modification;
			participantModifyAttribute = modification.Data.GetValueAs<ParticipantModifyAttribute>();
			// Any non-null caption, even an empty string, replaces the default; null keeps it.
			if (caption != null) this.caption = caption;
		}

		public string Caption
		{
			get { return caption; }
		}

		public string UserName
		{
			get { return participantModifyAttribute == null ? null : participantModifyAttribute.UserName; }
		}
	}
}
