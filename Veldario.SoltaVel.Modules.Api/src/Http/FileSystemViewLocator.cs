/*
 * Lists view files stored in a "View" folder next to the given assembly. It searches every
 * subfolder and yields one located view per file whose extension is in the supported set.
 */
namespace Veldario.SoltaVel.Modules.Api.Http
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    public class FileSystemViewLocator : IViewLocator
    {
        private readonly Assembly assembly;

        public FileSystemViewLocator(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public IEnumerable<ILocatedView> GetLocatedViews(IEnumerable<string> supportedViewExtensions)
        {
            // The view root is resolved from the directory of the assembly's file location.
            var root = Path.GetDirectoryName(this.assembly.Location);
            root = Path.Combine(root, "View");

            // Because the method uses yield, the directory is scanned only when the caller
            // enumerates the result.
            foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                var extension = Path.GetExtension(file).TrimStart('.');
                // The supported names are matched without a leading dot, because the dot is
                // trimmed from the extension above.
                if (!supportedViewExtensions.Contains(extension))
                    continue;

                yield return new FileSystemLocatedView(root, file);
            }
        }
    }
}
