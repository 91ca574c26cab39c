/*
 * Checks where settings are stored and how they last across runs. Module settings live under a
 * home folder and are encrypted when a cryptography is given; application settings live under an
 * install path that each test points at its own temp folder. The tests also cover the
 * configurator, which sets one option by type key and name, the start file that is handed out
 * once, and the pid lock that allows one instance per install path. Providers save on Update or
 * Dispose; defaults fill missing values, unreadable files fall back to defaults, and a run that
 * could not read a file leaves the stored values in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Xunit;

namespace Veldario.Tests.ModulesApi.Settings
{
    /// <summary>
    /// The defaults the tests expect whenever the stored file lacks a value or cannot be read.
    /// </summary>
    public class SampleSettings
    {
        public string Name { get; set; } = "default";
        public int Port { get; set; } = 8080;
    }

    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// A minimal preconfiguration step with only an id and a version, which is enough for the
        /// config to record.
        /// </summary>
        private class Step : IPreconfigurationStepBase
        {
            public string RecId { get; set; }
            public Version Version { get; set; }
        }

        /// <summary>
        /// A fresh folder for each test instance keeps one test's files from reaching another;
        /// Dispose removes it.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "veldario-settings-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        private string ConfigFile(string name) { return Path.Combine(root, "config", name + ".json"); }

        // ApplicationRuntimeConfig takes its install path from the entry assembly; here it points at the temp folder.
        private ApplicationRuntimeConfig Runtime()
        {
            var runtime = new ApplicationRuntimeConfig();
            typeof(ApplicationRuntimeConfig).GetProperty("ApplicationInstallPath").SetValue(runtime, root);
            return runtime;
        }

        private DefaultModuleConfigProvider<SampleSettings> ModuleProvider(ICryptography crypto)
        {
            // Module settings sit in the config directory under the home folder, here the same
            // temp root; with a null cryptography the files are plain JSON.
            return new DefaultModuleConfigProvider<SampleSettings>(new DefaultHomeFolderProvider(root), crypto);
        }

        [Fact]
        public void ModuleSettingsSetThroughTheConfiguratorAreKeptEncryptedInTheHomeFolder()
        {
            ICryptography crypto;
            using (var container = Client.BuildContainer(HostUsers.Anna(), b => b.RegisterInstance(new DefaultHomeFolderProvider(root)).As<IHomeFolderProvider>())) // saved when the container closes
            {
                crypto = container.Resolve<ICryptography>();
                // The option key is the assembly-qualified type name: the type's full name, then
                // the assembly.
                container.Resolve<IConfigurator>().SetOption(typeof(SampleSettings).FullName + ", Veldario.Tests", "Name", "secret-host");
            }

            var bytes = File.ReadAllBytes(ConfigFile("SampleSettings"));
            // The stored bytes do not show the value, but decrypting them with the container's
            // cryptography does.
            Assert.DoesNotContain("secret-host", Encoding.UTF8.GetString(bytes));
            Assert.Contains("secret-host", Encoding.UTF8.GetString(crypto.Decrypt(bytes)));
            Assert.Equal("secret-host", ModuleProvider(crypto).Config.Name);

            // values missing from the file keep their defaults; Populate overlays what is stored
            File.WriteAllBytes(ConfigFile("SampleSettings"), crypto.Encrypt(Encoding.UTF8.GetBytes("{\"Port\": 9}")));
            // Only Port is stored, so Name stays at its default; Populate writes the stored values
            // onto an existing object and leaves the rest, such as Name, untouched.
            var loaded = ModuleProvider(crypto).Config;
            Assert.Equal(new object[] { "default", 9 }, new object[] { loaded.Name, loaded.Port });
            var target = new SampleSettings { Name = "mine" };
            ModuleProvider(crypto).Populate(target);
            Assert.Equal(new object[] { "mine", 9 }, new object[] { target.Name, target.Port });
        }

        [Theory]
        [InlineData(null)]
        [InlineData("null")]
        [InlineData("{ not json")]
        public void MissingNullOrUnreadableFileGivesFreshSavedSettings(string content)
        {
            Directory.CreateDirectory(Path.Combine(root, "config"));
            // With null nothing is written, so the config folder is empty; the other two cases
            // leave a file holding JSON null or broken JSON.
            if (content != null) File.WriteAllText(ConfigFile("SampleSettings"), content);

            var provider = ModuleProvider(null);
            Assert.Equal("default", provider.Config.Name);
            provider.Config.Port = 1;
            // Update saves settings even when they were built from defaults, and the plain JSON is
            // indented with a space after each colon.
            provider.Update();

            Assert.Contains("\"Port\": 1", File.ReadAllText(ConfigFile("SampleSettings")));
        }

        [Fact]
        public void ApplicationSettingsLiveUnderTheInstallPathAndAreSavedWhenTheContainerCloses()
        {
            string instanceId;
            // Two runs use separate containers on the same install path: the first writes, and the
            // second reads what was saved when the first container closed.
            for (var run = 0; run < 2; run++)
            {
                var builder = new ContainerBuilder();
                builder.RegisterModule<DefaultAutofacModule>();
                builder.RegisterInstance(Runtime()).As<IApplicationRuntimeConfig>();
                using (var container = builder.Build())
                {
                    var instance = container.Resolve<IApplicationConfigProvider<SoltaVelInstanceConfig>>().Config;
                    var pre = container.Resolve<IApplicationConfigProvider<PreconfigurationConfig>>().Config;
                    if (run == 0)
                    {
                        instanceId = instance.InstanceId;
                        pre.UpdateOnSuccess(new Step { RecId = "db", Version = new Version(1, 2, 0, 0) });
                        // A failure keeps its exception, so the later run can report the message;
                        // a success leaves it null, hence the trailing space in the expected text.
                        pre.UpdateOnFailure(new Step { RecId = "db", Version = new Version(1, 3, 0, 0) }, new InvalidOperationException("locked"));
                        continue;
                    }
                    // The instance settings were only read in the first run, yet their file exists
                    // afterwards.
                    Assert.True(File.Exists(ConfigFile("SoltaVelInstanceConfig")));
                    Assert.Equal(new[] { "1.2.0.0 True ", "1.3.0.0 False locked" },
                        pre.PreconfigurationStepInfos.Select(s => s.RecId == "db" ? s.Version + " " + s.PerformedWithSuccess + " " + s.Exception?.Message : "?"));
                }
            }
        }

        [Fact]
        public void SettingsSurviveALaterRunThatNeverReadsThemOrCannotReadThem()
        {
            var module = ModuleProvider(null);
            module.Config.Name = "kept";
            // Dispose saves what was changed.
            module.Dispose();
            var application = new DefaultApplicationConfigProvider<SoltaVelInstanceConfig>(Runtime());
            application.Config.InstanceId = "kept";
            application.Dispose();

            // These providers never read Config, and disposing them must not overwrite the saved
            // files.
            ModuleProvider(null).Dispose();
            new DefaultApplicationConfigProvider<SoltaVelInstanceConfig>(Runtime()).Dispose();

            // another program reads the files and lets no one else read them meanwhile
            using (File.Open(ConfigFile("SampleSettings"), FileMode.Open, FileAccess.Read, FileShare.Write))
            using (File.Open(ConfigFile("SoltaVelInstanceConfig"), FileMode.Open, FileAccess.Read, FileShare.Write))
            {
                // With the files held open and shared for writing only, the providers cannot read
                // them and fall back to defaults.
                module = ModuleProvider(null);
                application = new DefaultApplicationConfigProvider<SoltaVelInstanceConfig>(Runtime());
                Assert.Equal("default", module.Config.Name);
                Assert.NotEqual("kept", application.Config.InstanceId);
            }
            // Disposing them once the files are free again leaves the stored values in place, as
            // the last two lines check.
            module.Dispose();
            application.Dispose();

            Assert.Equal("kept", ModuleProvider(null).Config.Name);
            Assert.Equal("kept", new DefaultApplicationConfigProvider<SoltaVelInstanceConfig>(Runtime()).Config.InstanceId);
        }

        [Theory]
        [InlineData(null, "Name", "set")]
        [InlineData(null, "name", "set")]
        [InlineData(null, "Host", "default")]
        [InlineData("No.Such.Type, Nowhere", "Name", "default")]
        [InlineData("Veldario.SoltaVel.Modules.Api.SoltaVelInstanceConfig, Veldario.SoltaVel.Modules.Api", "InstanceId", "default")]
        public void ConfiguratorSetsOneOptionOnTheLiveConfiguration(string key, string name, string expected)
        {
            var settings = new SampleSettings();
            var builder = new ContainerBuilder();
            builder.RegisterModule<DefaultAutofacModule>();
            // The static provider hands out this very object, so an option set through the
            // configurator shows up in settings afterwards.
            builder.RegisterInstance(new StaticModuleConfigProvider<SampleSettings>(settings)).As<IModuleConfigProvider<SampleSettings>>();
            using (var container = builder.Build())
            {
                var resolver = container.Resolve<Veldario.AttributeSource.Json.IAttributeResolver>();
                // Unless a case supplies a key, the key is the type's attribute key; option names
                // match regardless of case, and an unknown option, an unknown type or another
                // type's key leaves the settings as they were, without throwing.
                container.Resolve<IConfigurator>().SetOption(key ?? resolver.GetAttributeKey(typeof(SampleSettings)), name, "set");
            }
            Assert.Equal(expected, settings.Name);
        }

        [Fact]
        public void DelayFileIsHandedOutOnce()
        {
            // The root must exist before a start file can be recorded under it.
            Directory.CreateDirectory(root);
            var runtime = Runtime();
            runtime.StartFileAtNextRun("/files/case-1");
            // The first read returns the recorded path and the second an empty string, so the file
            // is handed to one run only.
            Assert.Equal("/files/case-1", runtime.GetStartFileAtCurrentRun());
            Assert.Equal(string.Empty, runtime.GetStartFileAtCurrentRun());
        }

        [Fact]
        public void PidLetsOneInstanceRunPerInstallPath()
        {
            var pidFile = Path.Combine(root, "pid", "pid");
            using (var first = new Pid(Runtime()))
            {
                using (var second = new Pid(Runtime()))
                    Assert.Equal(new[] { false, false, true }, new[] { first.DuplicateInstances, first.WasFailure, second.DuplicateInstances });
                Assert.False(Pid.IsRunning(root)); // the lock of this process itself
            }
            // Disposing the pid lock deletes its file.
            Assert.False(File.Exists(pidFile));
            using (File.Open(pidFile, FileMode.Create, FileAccess.Write, FileShare.Read)) // another instance's lock
                Assert.True(Pid.IsRunning(root));
            using (var next = new Pid(Runtime())) // the file left behind tells of a run that did not close
                Assert.Equal(new[] { false, true }, new[] { next.DuplicateInstances, next.WasFailure });
        }
    }
}
