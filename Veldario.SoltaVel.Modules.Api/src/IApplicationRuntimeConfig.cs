/*
 * Runtime facts about the installed application (paths, version, optional build date), plus a way
 * to hand a file path to the next launch.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IApplicationRuntimeConfig
    {
        string ApplicationInstallPath { get; }
        string ExeFilePath { get; }
        Version Version { get; }
        DateTime? BuildDate { get; }
        string PluginsDataFolder { get; }
        void StartFileAtNextRun(string filePath);
        string GetStartFileAtCurrentRun();
    }
}
