using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Builds the preview of an attachment.
    /// </summary>
    public interface IPreviewBuilder
    {
        object GetPreviewViewModel(File file, Attachment attachment);
    }
}
