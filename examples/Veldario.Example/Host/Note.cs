using System;

namespace Veldario.Example.Host
{
    /// <summary>The caller's one mapped class for 005 (mapped by NoteConfigurationProvider).</summary>
    public class Note
    {
        public virtual Guid Id { get; set; }
        public virtual string Text { get; set; }
    }
}
