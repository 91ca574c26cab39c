using System.Windows.Input;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Prints a file.
    /// </summary>
    public interface IPrintCommand : ICommand
    {
    }
}
