/*
 * A folder kind inside a file: it creates the item collection and items, tests folder names, and
 * also resolves conflicts.
 */
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileFolder : IConflictResolver
    {
        string FolderName { get; }
        string Title { get; }
        FileItemsCollection CreateCollection(File file);
        FileItem CreateItem();
        bool AcceptsFolder(string folderName);
    }
}
