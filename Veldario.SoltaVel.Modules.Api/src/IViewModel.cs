namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A view model of a plug-in.
    /// </summary>
    public interface IViewModel
    {
    }
}
