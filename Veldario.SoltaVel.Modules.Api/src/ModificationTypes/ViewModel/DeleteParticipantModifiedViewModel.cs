/*
 * Presents a participant-removed modification: the user name from its ParticipantModifyAttribute
 * payload with a caption defaulting to a removal message.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
	public class DeleteParticipantModifiedViewModel
	{
		private readonly Modification modification;
		private readonly ParticipantModifyAttribute participantModifyAttribute;
		private readonly string caption = "Удален участник из дела";

		public DeleteParticipantModifiedViewModel(Modification modification, string caption = null)
		{
			this.modification = modification;
			participantModifyAttribute = modification.Data.GetValueAs<ParticipantModifyAttribute>();
			// A non-null caption argument, empty included, replaces the default.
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
