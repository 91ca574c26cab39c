/*
 * Holds a single settable Name for a record about a signed attached file.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
    public class SignAttachFileAttribute
    {
        private string name;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
    }
}
