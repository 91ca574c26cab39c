/*
 * Marks the running process in a pid file under the install folder and keeps that file open to
 * hold it. The constructor records whether an earlier file was left behind and whether opening
 * failed. IsRunning tests an install path by trying to open its pid files for writing. Dispose
 * closes and deletes the file. A static field remembers the path this process has locked, so
 * IsRunning does not report the process itself.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public sealed class Pid : IDisposable
    {
        private static string lockedInstallPath;
        private readonly IApplicationRuntimeConfig applicationRuntimeConfig;
        private readonly bool duplicateInstances;
        private readonly string pidFile;
        private readonly bool wasFailure;
        private FileStream file;

        public Pid(IApplicationRuntimeConfig applicationRuntimeConfig)
        {
            this.applicationRuntimeConfig = applicationRuntimeConfig;

            string pidFolder = Path.Combine(applicationRuntimeConfig.ApplicationInstallPath, "pid");

            if (!Directory.Exists(pidFolder))
            {
                Directory.CreateDirectory(pidFolder);
            }

            pidFile = Path.Combine(pidFolder, "pid");

            try
            {
                // A file that still exists at startup was not deleted by a Dispose, and WasFailure
                // reports this.
                if (File.Exists(pidFile))
                {
                    wasFailure = true;
                }

                // FileShare.Read lets others read the pid while this handle blocks any other
                // writer, and FileMode.Create truncates an old file. If opening or writing fails,
                // for example because another process holds the file, DuplicateInstances is set.
                file = File.Open(pidFile, FileMode.Create, FileAccess.Write, FileShare.Read);

                byte[] bytes = Encoding.UTF8.GetBytes(Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));

                file.Write(bytes, 0, bytes.Length);

                lockedInstallPath = applicationRuntimeConfig.ApplicationInstallPath;
            }
            catch (Exception)
            {
                duplicateInstances = true;
            }
        }

        public bool DuplicateInstances
        {
            get { return duplicateInstances; }
        }

        public bool WasFailure
        {
            get { return wasFailure; }
        }

        public static bool IsRunning(string applicationInstallPath)
        {
            if (lockedInstallPath == applicationInstallPath)
            {
                return false;
            }

            var pidFolder = Path.Combine(applicationInstallPath, "pid");

            if (!Directory.Exists(pidFolder))
            {
                return false;
            }
            else
            {
                foreach (var pidFile in Directory.GetFiles(pidFolder))
                {
                    try
                    {
                        // Opening for write fails while another process keeps a pid file open, and
                        // that counts as running.
                        using (File.Open(pidFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                        {
                        }
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Only an instance that opened the file clears the static lock path and deletes the
            // file. Disposing twice, or disposing an instance whose open failed, does nothing.
            if (file != null)
            {
                lockedInstallPath = null;
                file.Dispose();
                file = null;
                if (File.Exists(pidFile))
                {
                    File.Delete(pidFile);
                }
            }
        }
    }
}
