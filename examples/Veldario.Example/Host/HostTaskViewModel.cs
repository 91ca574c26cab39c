using Veldario.SoltaVel.Modules.Api.Entities.Components;

namespace Veldario.Example.Host
{
    /// <summary>The view model of one task of the example's task component (a plug-in's part).</summary>
    public class HostTaskViewModel : ComponentElementViewModelBase
    {
        public HostTaskViewModel(Component component, HostTask task) : base(component, null)
        {
            Task = task;
        }

        public HostTask Task { get; }

        public override string Name => Task.Title;

        public override string FullRecId => Task.FullRecId;
    }
}
