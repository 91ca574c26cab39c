/*
 * Grants access to a file only when every injected rules provider accepts its ID; with no
 * providers, All returns true and every file is accepted.
 */
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultFileAccessManager : IFileAccessManager, IFileAccessRulesProvider
    {
        private readonly IEnumerable<IFileAccessRulesProvider> rules;

        public DefaultFileAccessManager(IEnumerable<IFileAccessRulesProvider> rules)
        {
            this.rules = rules.ToArray();
        }

        public bool CanAccept(string fileId)
        {
            return rules.All(x => x.CanAccept(fileId));
        }
    }
}
