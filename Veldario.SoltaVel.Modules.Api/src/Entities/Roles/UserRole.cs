namespace Veldario.SoltaVel.Modules.Api.Entities.Roles
{
    /// <summary>
    /// Role of a user; stored in search documents as its number.
    /// </summary>
    public enum UserRole
    {
        User,
        Administrator
    }
}
