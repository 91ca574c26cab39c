/*
 * Returns the participant templates currently registered in the container the instance was given.
 */
using System.Collections.Generic;
using Autofac;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultParticipantTemplateCollection : IParticipantTemplateCollection
    {
        private readonly IContainer context;

        public DefaultParticipantTemplateCollection(IContainer context)
        {
            this.context = context;
        }

        public IEnumerable<IParticipantTemplate> KnownParticipantTemplates
        {
            // Resolves the templates again on every read, so the result reflects the container's
            // registrations at that moment.
            get { return context.Resolve<IEnumerable<IParticipantTemplate>>(); }
        }
    }
}
