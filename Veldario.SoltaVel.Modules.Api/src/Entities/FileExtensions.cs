/*
 * Helpers that add a modification to the file's current log record, which is created on demand.
 * The key is an empty string for the file itself and the item's full RecId for a file item.
 */
using Veldario.SoltaVel.Modules.Api.ModificationTypes;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public static class FileExtensions
    {
        public static void AddLogRecord(this File file, Modification modification)
        {
            file.LogRecord[string.Empty].Add(modification);
        }

        public static void AddLogRecord(this FileItem fileItem, Modification modification)
        {
            fileItem.File.LogRecord[fileItem.GetFullRecId()].Add(modification);
        }

        public static void CommitChanges(this File file)
        {
            // Extension-method form of File.CommitChanges.
            file.CommitChanges();
        }
    }
}
