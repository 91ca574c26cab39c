/*
 * Pairs an application id with a record id; ToString shows both, for example
 * FileChangedAttribute(app, 42).
 */
namespace Veldario.SoltaVel.Modules.Api.Notifications
{
    public class FileChangedAttribute
    {
        public string ApplicationId { get; set; }

        public string RecId { get; set; }

        public override string ToString()
        {
            return $"FileChangedAttribute({ApplicationId}, {RecId})";
        }
    }
}
