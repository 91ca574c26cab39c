using System;
using System.IO;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for a preview plug-in (IPreviewProvider): handles attachments of one extension and previews the first
    /// line of their text, prefixed by its own name.
    /// </summary>
    public class HostPreviewProvider : IPreviewProvider
    {
        private readonly string name;
        private readonly string extension;

        public HostPreviewProvider(string name, string extension, int priority)
        {
            this.name = name;
            this.extension = extension;
            Priority = priority;
        }

        public int Priority { get; }

        public bool CanHandle(Attachment attachment) =>
            string.Equals(Path.GetExtension(attachment.Name), extension, StringComparison.OrdinalIgnoreCase);

        public object GetViewModel(Attachment attachment)
        {
            using (var reader = new StreamReader(attachment.Bytes.GetStream()))
                return name + ": " + reader.ReadLine();
        }
    }
}
