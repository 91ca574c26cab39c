/*
 * Stores a participant type id with serialized data and turns it into participants by delegating
 * to the known template with the same type id.
 */
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
	public class ParticipantTemplate
	{
		private string typeId;

		public string TypeId
		{
			get { return typeId; }
			set { typeId = value; }
		}
		
		private SerializableValue<object> data = new SerializableValue<object>();

		public SerializableValue<object> Data
		{
			get { return data; }
			set { data = value; }
		}

		public IEnumerable<Participant> GetParticipants(IParticipantTemplateCollection participantTemplateCollection)
		{
			// Takes the first known template with a matching TypeId; when none matches, an empty
			// array is returned instead of null.
			var template = participantTemplateCollection.KnownParticipantTemplates.Where(x => x.TypeId == TypeId).FirstOrDefault();
			if (template != null)
				return template.GetParticipants(Data.Value);
			return new Participant[] {};
		}
	}
}
