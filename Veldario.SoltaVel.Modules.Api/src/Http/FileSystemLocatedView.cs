/*
 * Describes one view file on disk. It splits the path into a location relative to the view root, a
 * bare name and an extension without its dot. It opens the file's text on demand.
 */
namespace Veldario.SoltaVel.Modules.Api.Http
{
    using System.IO;

    public class FileSystemLocatedView : ILocatedView
    {
        private readonly string fileName;

        public FileSystemLocatedView(string root, string fileName)
        {
            this.fileName = fileName;

            Location = Path.GetDirectoryName(fileName);
            if (Location.StartsWith(root, System.StringComparison.InvariantCultureIgnoreCase))
            {
                // Adding 1 skips the separator after the root. For example, with root
                // "C:\app\View" and the directory "C:\app\View\Home", the offset is 12, which
                // gives "Home". A file directly in the root gets an empty location.
                var offset = root.Length + 1;
                if (offset >= Location.Length)
                    Location = string.Empty;
                else
                    Location = Location.Substring(offset);
            }
            Name = Path.GetFileNameWithoutExtension(fileName);
            Extension = Path.GetExtension(fileName).TrimStart('.');
        }

        public string Location { get; private set; }

        public string Name { get; private set; }

        public string Extension { get; private set; }

        public TextReader OpenReader()
        {
            return File.OpenText(fileName);
        }
    }
}
