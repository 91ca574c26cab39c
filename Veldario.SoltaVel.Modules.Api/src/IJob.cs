using System.Threading.Tasks;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A periodic job.
    /// </summary>
    public interface IJob
    {
        bool IsThreadSafe { get; }

        /// <summary>Seconds between runs.</summary>
        double Period { get; }

        double Priority { get; }

        string RecId { get; }

        Task StartNewTask();

        void Cancel(Task task);
    }
}
