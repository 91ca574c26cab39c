/*
 * Supplies a home folder path and a PluginsData folder beneath it, creating directories when they
 * are missing. The parameterless constructor takes the process's current directory as is. The
 * string constructor creates the given folder if it does not exist. PluginsDataFolder checks for
 * its subfolder and creates it on every read.
 */
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultHomeFolderProvider : IHomeFolderProvider
    {
        public DefaultHomeFolderProvider()
        {
            this.homeFolder = Directory.GetCurrentDirectory();
        }

        public DefaultHomeFolderProvider(string homeFolder)
        {
            this.homeFolder = homeFolder;
            if (!Directory.Exists(homeFolder))
            {
                Directory.CreateDirectory(homeFolder);
            }
        }

        private readonly string homeFolder;

        public string HomeFolder { get { return homeFolder; } }

        public string PluginsDataFolder
        {
            get
            {
                // Plain concatenation with a backslash, e.g. "C:\SoltaVel" gives
                // "C:\SoltaVel\PluginsData".
                string pluginsDatafolder = this.homeFolder + @"\PluginsData";
                // The check runs on each read, so a subfolder deleted between reads is created
                // again.
                if (!Directory.Exists(pluginsDatafolder))
                {
                    Directory.CreateDirectory(pluginsDatafolder);
                }
                return pluginsDatafolder;
            }
        }
    }
}
