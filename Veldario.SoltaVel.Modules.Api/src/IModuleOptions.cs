using System.ComponentModel;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Options of a module.
    /// </summary>
    public interface IModuleOptions
    {
        string Title { get; }

        bool IsAuxiliary { get; }

        INotifyPropertyChanged GetViewModel();
    }
}
