using System;

namespace Veldario.Example
{
    /// <summary>
    /// The start: does the desktop client's part (builds, registers, starts) and runs one short scenario per library.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            AttributesScenario.Run();
            MergeScenario.Run();
            NHibernateScenario.Run();
            ModulesApiSettingsScenario.Run();
            ModulesApiScenario.Run();
            ModulesApiSearchScenario.Run();
            ModulesApiHistoryScenario.Run();
            ModulesApiCaseFileScenario.Run();
            ModulesApiServicesScenario.Run();
            ModulesApiStoreScenario.Run();
            ModulesApiMergeScenario.Run();
            ModulesApiSharingScenario.Run();
            return 0;
        }
    }
}
