/*
 * Captures facts about the running executable and parses its command line into one configuration
 * object, which FromApplicationRuntime builds from the entry assembly's location, version and
 * build-date metadata. Message arguments are dropped as files into an incoming folder beside the
 * executable and set ExitIfNotUnique. A delay file in the install folder carries a path from one
 * run to the next: StartFileAtNextRun writes it, and GetStartFileAtCurrentRun reads it and deletes
 * it. Setters are private, so values come only from the factory, except BuildDate and
 * ExitIfNotUnique.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Veldario.SoltaVel.Modules.Api
{
    public class ApplicationRuntimeConfig : IApplicationRuntimeConfig
    {
        #region Constants

        /// <summary>
        /// Name of the file, inside the install folder, that holds the path to start on the next
        /// run.
        /// </summary>
        private const string DelayFileName = "delay";

        #endregion

        #region Private fields

        private string applicationInstallPath;
        private string exeFilePath;
        private Version version;
        private string updatesSource;
        private bool forceUpdate;

        private DateTime? buildDate;

        private bool exitIfNotUnique;

        #endregion

        #region IApplicationRuntimeConfig implementation

        public string ApplicationInstallPath
        {
            get { return applicationInstallPath; }
            private set { applicationInstallPath = value; }
        }

        public string ExeFilePath
        {
            get { return exeFilePath; }
            private set { exeFilePath = value; }
        }

        public Version Version
        {
            get { return version; }
            private set { version = value; }
        }

        public string UpdatesSource
        {
            get { return updatesSource; }
            private set { updatesSource = value; }
        }

        public bool ForceUpdate
        {
            get { return forceUpdate; }
            private set { forceUpdate = value; }
        }

        public string PluginsDataFolder
        {
            get
            {
                // The path is built with a backslash separator, so it is Windows-style, and the
                // folder is created on first read if it is absent, so reading this property has a
                // side effect.
                var path = ApplicationInstallPath + "\\PluginsData";
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public void StartFileAtNextRun(string startfilePath)
        {
            var delayFile = Path.Combine(ApplicationInstallPath, DelayFileName);
            FileStream stream = null;
            try
            {
                // FileMode.Create truncates any earlier delay file, so only the last requested
                // path survives.
                stream = System.IO.File.Open(delayFile, FileMode.Create, FileAccess.Write, FileShare.None);
                using (var writer = new StreamWriter(stream))
                {
                    // The writer now owns the stream and disposes it. Setting the local to null
                    // keeps the finally block from disposing it a second time, while the finally
                    // block still covers a failure in the StreamWriter constructor.
                    stream = null;
                    writer.WriteLine(startfilePath);
                }
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }

        public string GetStartFileAtCurrentRun()
        {
            var delayFile = Path.Combine(ApplicationInstallPath, DelayFileName);
            // Returns string.Empty when no delay file exists; an empty delay file makes ReadLine
            // return null instead.
            string path = string.Empty;
            if (System.IO.File.Exists(delayFile))
            {
                System.IO.FileStream stream = null;
                try
                {
                    stream = System.IO.File.Open(delayFile, FileMode.Open);
                    using (var reader = new StreamReader(stream))
                    {
                        stream = null;
                        path = reader.ReadLine();
                    }
                }
                finally
                {
                    if (stream != null)
                        stream.Dispose();
                }
                // Deleting after reading makes the stored path one-shot, so a second call, in the
                // same run or a later one, gets string.Empty.
                System.IO.File.Delete(delayFile);

            }
            return path;
        }

        public static ApplicationRuntimeConfig FromApplicationRuntime()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var exeLocation = entryAssembly.Location;
            var directory = Path.GetDirectoryName(exeLocation);
            
            // The metadata value must match dd.MM.yyyy HH:mm exactly: two-digit day and month,
            // four-digit year and 24-hour time. A missing attribute or any other format leaves
            // BuildDate null.
            var buildDateAttr = entryAssembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(
                x => x.Key == "Build date");
            DateTime? buildDate = null;
            DateTime parsedBuildDate;
            if (buildDateAttr != null
                && DateTime.TryParseExact(buildDateAttr.Value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out parsedBuildDate))
            {
                buildDate = parsedBuildDate;
            }

            var config = new ApplicationRuntimeConfig()
            {
                ApplicationInstallPath = directory,
                ExeFilePath = exeLocation,
                Version = entryAssembly.GetName().Version,
                BuildDate = buildDate,
                UpdatesSource = string.Empty
            };

            var incomingFolder = Path.Combine(directory, "incoming");
            if (!Directory.Exists(incomingFolder))
                Directory.CreateDirectory(incomingFolder);

            var args = Environment.GetCommandLineArgs();
            // Arguments are scanned in order. args[0] is the executable path and, like any
            // unrecognised argument, is ignored. Flags that take a value advance i to consume the
            // next argument, so a value flag given as the last argument has nothing after it and
            // args[i] throws.
            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                switch (arg)
                {
                    case "--message-file":
                        {
                            i++;
                            var messageFile = args[i];
                            // Each copy gets a fresh 32-character hex GUID name, so several
                            // messages don't overwrite one another in the incoming folder.
                            System.IO.File.Copy(messageFile, Path.Combine(incomingFolder, Guid.NewGuid().ToString("N")));
                            config.ExitIfNotUnique = true;
                            break;
                        }
                    case "--message-url":
                        {
                            i++;
                            var uri = new Uri(args[i]);
                            // Only the query string carries data. After the leading '?' is
                            // stripped, it must be plain Base64, or Convert.FromBase64String
                            // throws.
                            var query = uri.Query.TrimStart('?');
                            var data = Convert.FromBase64String(query);
                            System.IO.File.WriteAllBytes(Path.Combine(incomingFolder, Guid.NewGuid().ToString("N")), data);
                            config.ExitIfNotUnique = true;
                            break;
                        }
                    case "-ForceUpdate":
                        config.ForceUpdate = true;
                        break;
                    case "-UpdatesSource":
                        {
                            i++;
                            config.UpdatesSource = args[i];
                            break;
                        }
                }
            }

            return config;
        }

        public DateTime? BuildDate
        {
            get { return buildDate; }
            set { buildDate = value; }
        }

        public bool ExitIfNotUnique
        {
            get { return exitIfNotUnique; }
            set { exitIfNotUnique = value; }
        }
        #endregion
    }
}
