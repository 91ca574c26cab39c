using System.Windows.Input;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Prints an attachment.
    /// </summary>
    public interface IAttachmentPrintCommand : ICommand
    {
    }
}
