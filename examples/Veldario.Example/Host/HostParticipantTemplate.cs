using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for a participant-template plug-in (IParticipantTemplate): its stored context is a list of user ids,
    /// and the participants are those of its known users.
    /// </summary>
    public class HostParticipantTemplate : IParticipantTemplate
    {
        private readonly UserInfo[] users;

        public HostParticipantTemplate(params UserInfo[] users)
        {
            this.users = users;
        }

        public string TypeId => "host-users";

        public IEnumerable<Participant> GetParticipants(object context) =>
            users.Where(x => ((IEnumerable<string>)context).Contains(x.RecId)).Select(x => new Participant(x));
    }
}
