/*
 * Demonstrates settings kept at three levels. Two Pid objects on the same runtime show
 * single-instance detection, and the start file is set for the next run and then read twice.
 * Inside a container whose home folder is a unique temp path, the instance config and the
 * preconfiguration config are read from the install path, and a module option is set through the
 * configurator. After the container is disposed, the option is read back with a new provider using
 * the kept cryptography and the same home folder.
 */
using System;
using System.IO;
using Autofac;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;

namespace Veldario.Example
{
    /// <summary>004 settings: the single-instance lock, the delay file, application settings under the install path,
    /// module settings set through the configurator and kept encrypted in a (temporary) home folder.</summary>
    public static class ModulesApiSettingsScenario
    {
        public static void Run()
        {
            var runtime = ApplicationRuntimeConfig.FromApplicationRuntime();
            // The second Pid is created while the first is still held, so the two
            // DuplicateInstances values can be compared.
            using (var pid = new Pid(runtime))
            using (var second = new Pid(runtime))
                Console.WriteLine("004 pid: first duplicate={0}, second duplicate={1}, running elsewhere={2}",
                    pid.DuplicateInstances, second.DuplicateInstances, Pid.IsRunning(runtime.ApplicationInstallPath));

            runtime.StartFileAtNextRun("case-42.json");
            // GetStartFileAtCurrentRun is called twice in one line to show what a second read
            // gives after the first.
            Console.WriteLine("004 delay file: '{0}', then '{1}'", runtime.GetStartFileAtCurrentRun(), runtime.GetStartFileAtCurrentRun());

            var home = Path.Combine(Path.GetTempPath(), "veldario-home-" + Guid.NewGuid().ToString("N"));
            ICryptography crypto;
            // A DefaultHomeFolderProvider for the temp path is registered, so the module settings
            // written below go under that folder.
            using (var container = Client.BuildContainer(HostUsers.Anna(), b => b.RegisterInstance(new DefaultHomeFolderProvider(home)).As<IHomeFolderProvider>()))
            {
                // The cryptography is kept in a variable so the encrypted settings file can still
                // be read after the container is disposed.
                crypto = container.Resolve<ICryptography>();
                Console.WriteLine("004 instance id (config/SoltaVelInstanceConfig.json in the install path): "
                    + container.Resolve<IApplicationConfigProvider<SoltaVelInstanceConfig>>().Config.InstanceId);
                var pre = container.Resolve<IApplicationConfigProvider<PreconfigurationConfig>>().Config;
                pre.UpdateOnSuccess(new ScenarioStep());
                Console.WriteLine("004 preconfiguration entries recorded: " + pre.PreconfigurationStepInfos.Count);
                // The type is named as "FullName, assembly", and the option instanceid is set to
                // "desk-7".
                container.Resolve<IConfigurator>().SetOption(typeof(SoltaVelInstanceConfig).FullName + ", Veldario.SoltaVel.Modules.Api", "instanceid", "desk-7");
            }
            var file = Path.Combine(home, "config", "SoltaVelInstanceConfig.json");
            // A new provider over the same home folder and cryptography reads the settings file
            // the configurator wrote.
            var stored = new DefaultModuleConfigProvider<SoltaVelInstanceConfig>(new DefaultHomeFolderProvider(home), crypto).Config;
            Console.WriteLine("004 module setting set through the configurator, read back: {0} ({1} encrypted bytes, starts with '{{': {2})",
                stored.InstanceId, new FileInfo(file).Length, File.ReadAllBytes(file)[0] == '{');
            Directory.Delete(home, true);
        }

        /// <summary>
        /// A minimal preconfiguration step with a fixed RecId and version, passed to
        /// UpdateOnSuccess so that one entry is recorded.
        /// </summary>
        private class ScenarioStep : IPreconfigurationStepBase
        {
            public string RecId { get { return "example-db"; } }
            public Version Version { get { return new Version(1, 0, 0, 0); } }
        }
    }
}
