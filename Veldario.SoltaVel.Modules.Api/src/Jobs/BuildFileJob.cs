/*
 * A one-time job that requests a rebuild of a file at a given revision. The constructor stamps it
 * with DefaultPerformerId.
 */
namespace Veldario.SoltaVel.Modules.Api.Jobs
{
    public class BuildFileJob : OneTimeJob
    {
        public static readonly string DefaultPerformerId = "UpdateFileFromRepository";

        public BuildFileJob()
        {
            PerformerId = DefaultPerformerId;   
        }

        public string FileId { get; set; }

        public string FileRevision { get; set; }
    }
}
