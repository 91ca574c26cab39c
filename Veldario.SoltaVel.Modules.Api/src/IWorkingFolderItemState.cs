namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// State of an item of the working folder; the caller hands it in.
    /// </summary>
    public interface IWorkingFolderItemState
    {
    }
}
