namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A section of the tray menu.
    /// </summary>
    public interface ITraySection
    {
    }
}
