/*
 * Full-text search arguments extended with an integer Role value.
 */
namespace Veldario.SoltaVel.Modules.Api.Entities.Roles
{
    public class UserGroupSearchArguments : FullTextSearchArguments
    {
        public int Role { get; set; }
    }
}
