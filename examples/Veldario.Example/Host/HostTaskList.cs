namespace Veldario.Example.Host
{
    /// <summary>The tasks of one component of the example's task component (its Data).</summary>
    public class HostTaskList
    {
        public HostTask[] Tasks { get; set; } = new HostTask[0];
    }
}
