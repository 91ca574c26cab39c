/*
 * Holds the application sections sorted by ascending Order. The sort is done once, when the
 * collection is built.
 */
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultApplicationSectionCollection : IApplicationSectionCollection
    {
        private readonly IList<IApplicationSection> sections;

        public DefaultApplicationSectionCollection(IEnumerable<IApplicationSection> sections)
        {
            // The input is copied into a new list, so later changes to the source sequence have no
            // effect here.
            this.sections = sections.OrderBy(x => x.Order).ToList();
        }

        public IList<IApplicationSection> Sections { get { return sections; } }
    }
}
