namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Access rights of the current user to files.
    /// </summary>
    public interface IFileAccessManager
    {
        bool CanAccept(string fileId);
    }
}
