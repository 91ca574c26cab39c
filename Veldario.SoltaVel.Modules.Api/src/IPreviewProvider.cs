using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Builds the preview of some attachments; the plug-in hands it in.
    /// </summary>
    public interface IPreviewProvider
    {
        int Priority { get; }

        bool CanHandle(Attachment attachment);

        object GetViewModel(Attachment attachment);
    }
}
