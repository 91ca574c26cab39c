using System.Windows.Input;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A command of a view model.
    /// </summary>
    public interface IViewModelCommand : ICommand
    {
    }
}
