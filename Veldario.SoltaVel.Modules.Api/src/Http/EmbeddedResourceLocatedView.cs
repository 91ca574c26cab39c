/*
 * Turns an embedded resource name into a view location, name and extension, and opens the resource
 * as text.
 */
namespace Veldario.SoltaVel.Modules.Api.Http
{
    using System;
    using System.Reflection;
    using System.IO;
    using Veldario.SoltaVel.Modules.Api.UI;

    public class EmbeddedResourceLocatedView : ILocatedView
    {
        readonly Assembly assembly;
        readonly string resourceName;

        public EmbeddedResourceLocatedView(Assembly assembly, string resourceName)
        {
            this.assembly = assembly;
            var prefix = this.assembly.GetName().Name;
            this.resourceName = resourceName;
            var name = resourceName;
            // Strips the assembly name and the following character only when text remains after
            // them.
            if (resourceName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
            {
                if (prefix.Length + 1 < name.Length)
                    name = name.Substring(prefix.Length + 1);
            }
            // A leading "View" becomes "view", so paths begin in lowercase.
            if (name.StartsWith(@"View"))
                name = @"v" + name.Substring(1);
            var lastDotIndex = name.LastIndexOf('.');
            int i = 0;
            // Every dot except the last becomes a directory separator, e.g.
            // "Views.Home.index.cshtml" becomes "views/Home/index.cshtml". With no dot, both
            // indexes are -1 and the loop stops at once.
            while (true)
            {
                i = name.IndexOf('.');
                if (i == lastDotIndex)
                    break;
                name = name.Substring(0, i) + Path.DirectorySeparatorChar + name.Substring(i + 1);
            }
            // For the example above: Location "views/Home", Name "index", Extension "cshtml".
            this.Location = Path.GetDirectoryName(name).Replace(Path.DirectorySeparatorChar, '/');
            this.Name = Path.GetFileNameWithoutExtension(name);
            this.Extension = Path.GetExtension(name).TrimStart('.');
        }

        public string Location { get; private set; }

        public string Name { get; private set; }

        public string Extension { get; private set; }

        public TextReader OpenReader()
        {
            // Opens the resource by its full original name on each call; the caller disposes the
            // reader.
            return new StreamReader(assembly.GetManifestResourceStream(resourceName));
        }
    }
}
