// Stand-in for the Microsoft.Experimental.IO package (not served): only the member the modules API calls.
using System.Text;

namespace Microsoft.Experimental.IO
{
    public static class LongPath
    {
        // The characters Windows does not allow in a file name: control characters and \ / : * ? " < > |
        private const string InvalidFileNameChars = "\\/:*?\"<>|";

        /// <summary>
        /// Returns the name with each character that is not allowed in a file name replaced by replacement.
        /// </summary>
        public static string ReplaceInvalidFileNameChars(string name, string replacement)
        {
            var result = new StringBuilder(name.Length);
            foreach (var c in name)
            {
                if (c < ' ' || InvalidFileNameChars.IndexOf(c) >= 0)
                    result.Append(replacement);
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
