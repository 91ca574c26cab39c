using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Template of the participants of a file; the plug-in hands it in.
    /// </summary>
    public interface IParticipantTemplate
    {
        string TypeId { get; }

        IEnumerable<Participant> GetParticipants(object context);
    }
}
