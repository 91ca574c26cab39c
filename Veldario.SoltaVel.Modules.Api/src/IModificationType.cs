using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A kind of change recorded in a log record; gives the view model that shows it.
    /// </summary>
    public interface IModificationType
    {
        string TypeId { get; }

        object GetViewModel(Modification modification, File file);
    }
}
