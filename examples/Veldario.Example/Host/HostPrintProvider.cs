using System;
using System.Collections.Generic;
using System.IO;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.ApiModel;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for a print plug-in (IPrintProvider): prints files of one extension by reading them to the end; what
    /// it printed (file name and text) is kept in place of a printer.
    /// </summary>
    public class HostPrintProvider : IPrintProvider
    {
        private readonly string extension;

        public HostPrintProvider(string extension)
        {
            this.extension = extension;
        }

        public List<string> Printed { get; } = new List<string>();

        public bool CanHandle(IPrintProviderContext context) =>
            string.Equals(Path.GetExtension(context.GetFileName()), extension, StringComparison.OrdinalIgnoreCase);

        public void Print(IPrintProviderContext context)
        {
            using (var reader = new StreamReader(context.GetStream()))
                Printed.Add(context.GetFileName() + ": " + reader.ReadToEnd());
        }
    }
}
