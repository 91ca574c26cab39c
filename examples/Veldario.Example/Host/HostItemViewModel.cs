using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.Example.Host
{
    /// <summary>Stand-in for a plug-in's element view model: an item of the file shown by its name.</summary>
    public class HostItemViewModel : ComponentElementViewModelBase
    {
        private readonly string name;

        public HostItemViewModel(FileItem item, string name, IUiMessenger messenger) : base(item, messenger)
        {
            this.name = name;
        }

        public override string Name => name;
    }
}
