using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>The example task component's search arguments (a plug-in's part): the text the tasks' words start with.</summary>
    public class HostTaskSearchArguments : SearchArgumentsBase, ISearchFileComponentItemArguments
    {
        public string Text { get; set; }
    }
}
