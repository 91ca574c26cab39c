namespace Veldario.SoltaVel.Modules.Api.Http
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.IO;
    using Veldario.SoltaVel.Modules.Api.UI;

    /// <summary>
    /// Lists the assembly's manifest resources and yields a located view for each one whose
    /// extension is supported.
    /// </summary>
    public class EmbeddedResourceViewLocator : IViewLocator
    {
        private readonly Assembly assembly;

        public EmbeddedResourceViewLocator(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public IEnumerable<ILocatedView> GetLocatedViews(IEnumerable<string> supportedViewExtensions)
        {
            var names = this.assembly.GetManifestResourceNames();
            foreach (var name in names)
            {
                // Extensions are compared without the dot, e.g. "cshtml", and the result is
                // produced lazily.
                var extension = Path.GetExtension(name).TrimStart('.');
                if (!supportedViewExtensions.Contains(extension))
                    continue;
                yield return new EmbeddedResourceLocatedView(assembly, name);
            }
        }
    }
}
