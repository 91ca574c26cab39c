/*
 * Plain data record holding a version identifier together with a file revision identifier.
 */
using System;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class FileItemHistory
    {
        public String VersionId { get; set; }
        public String FileRevisionId { get; set; }

        public FileItemHistory()
        {

        }
    }
}
