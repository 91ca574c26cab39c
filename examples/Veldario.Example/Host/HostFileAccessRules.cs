using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.Example.Host
{
    /// <summary>Stand-in for an access-rules plug-in (IFileAccessRulesProvider): refuses the files on its list.</summary>
    public class HostFileAccessRules : IFileAccessRulesProvider
    {
        private readonly HashSet<string> refused;

        public HostFileAccessRules(params string[] refusedFileIds)
        {
            refused = new HashSet<string>(refusedFileIds);
        }

        public bool CanAccept(string fileId) => !refused.Contains(fileId);
    }
}
