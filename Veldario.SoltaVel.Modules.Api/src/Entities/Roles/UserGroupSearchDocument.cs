using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.Entities.Roles
{
    /// <summary>
    /// Full-text search document that also carries a user's role as int.
    /// </summary>
    public class UserGroupSearchDocument : FullTextSearchDocument
    {
        public int Role { get; set; }
    }
}
