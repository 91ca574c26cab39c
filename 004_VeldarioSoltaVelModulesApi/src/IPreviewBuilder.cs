namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Builds the preview of an attachment.
    /// </summary>
    public interface IPreviewBuilder
    {
    }
}
