/*
 * Switches the process-wide current directory to a folder and restores the previous one on
 * Dispose.
 */
using System;
using System.IO;

namespace Veldario.SoltaVel.Modules.Api
{
    public sealed class DirectoryScope : IDisposable
    {
        private string previousDirectory;
        public DirectoryScope(string pluginFolder)
        {
            previousDirectory = Directory.GetCurrentDirectory();
            // The change affects all threads of the process until Dispose.
            Directory.SetCurrentDirectory(pluginFolder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
        }
    }
}
