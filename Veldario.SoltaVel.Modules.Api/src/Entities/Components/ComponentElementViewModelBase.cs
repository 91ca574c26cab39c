using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.Entities.Components
{
    /// <summary>
    /// Base of the view models of a component's elements (tasks, forms); plug-ins derive from it.
    /// </summary>
    public abstract class ComponentElementViewModelBase : FileItemViewModelBase
    {
        protected ComponentElementViewModelBase(FileItem fileItem, IUiMessenger messenger) : base(fileItem, messenger)
        {
        }

        protected ComponentElementViewModelBase(IFileComponentCollection collection, IUiMessenger messenger) : base(collection, messenger)
        {
        }
    }
}
