/*
 * Holds the injected folders as a fixed snapshot and rejects any folder name registered more than
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultFileFolderCollection : IFileFolderCollection
    {
        private readonly IEnumerable<IFileFolder> folders;

        public DefaultFileFolderCollection(IEnumerable<IFileFolder> folders)
        {
            // Copying to an array means later enumerations return the same items without rerunning
            // the source.
            this.folders = folders.ToArray();
            foreach (var grouping in this.folders.ToLookup(x => x.FolderName))
            {
                var count = grouping.Count();
                if (count > 1)
                {
                    // Example: two folders both named Docs throw here with a count of 2.
                    throw new ArgumentException(string.Format("Папка {0} зарегистрирована {1} раз", grouping.Key, count));
                }
            }
        }

        public IEnumerator<IFileFolder> GetEnumerator()
        {
            return folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
