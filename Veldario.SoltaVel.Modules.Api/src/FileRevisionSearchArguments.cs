/*
 * Search criteria for file revisions: a Since/To time window plus a revision string.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System;
    using Veldario.SoltaVel.Modules.Api.Search;

    public class FileRevisionSearchArguments : SearchArgumentsBase
    {
        public DateTime Since { get; set; }

        public DateTime To { get; set; }

        public string Revision { get; set; }
    }
}
