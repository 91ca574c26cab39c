/*
 * Describes a file template as lists of component templates and participant templates, and applies
 * them to a new file. Applying creates each component in list order, then adds the participants
 * produced by all participant templates.
 */
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
	public class FileTemplate
	{
		private List<FileTemplateComponent> components = new List<FileTemplateComponent>();

		public List<FileTemplateComponent> Components
		{
			get { return components; }
			set { components = value; }
		}

		private string identificator;

		public string Identificator
		{
			get { return identificator; }
			set { identificator = value; }
		}

		private string recID;

		public string RecID
		{
			get { return recID; }
			set { recID = value; }
		}

		private string title;

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		private List<ParticipantTemplate> participantTemplates = new List<ParticipantTemplate>();

		public List<ParticipantTemplate> ParticipantTemplates
		{
			get { return participantTemplates; }
			set { participantTemplates = value; }
		}

		public override string ToString()
		{
			return string.Format("FileTemplate: '{0}'", Title);
		}

		public void AddTemplateToFile(File newfile, IFileComponentCollection collection, IParticipantTemplateCollection participantTemplateTypes)
		{
			foreach (FileTemplateComponent componentTemplate in components)
			{
				newfile.CreateComponentByTemplate(componentTemplate);
			}
			var participants = newfile.GetParticipants();
			// Groups by RecId in order of first appearance, so participants sharing an id collapse
			// into one group.
			var participantsList = ParticipantTemplates.SelectMany(x => x.GetParticipants(participantTemplateTypes)).ToLookup(x=>x.RecId);
			foreach (var items in participantsList)
			{
				// Both branches add the group's first participant, so one participant is added per
				// distinct RecId.
				if(items.Count() == 1)
					participants.Add(items.First());
				else
					participants.Add(items.First());
			}
		}
	}
}
