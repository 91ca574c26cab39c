using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// The known participant templates.
    /// </summary>
    public interface IParticipantTemplateCollection
    {
        IEnumerable<IParticipantTemplate> KnownParticipantTemplates { get; }
    }
}
