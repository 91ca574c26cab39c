using System.IO;
using Veldario.SoltaVel.Modules.Api.Merge;


namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Метод разрешения конфликтов
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Разрешение конфликтов
        /// </summary>
        /// <param name="filename">Имя файла</param>
        /// <param name="localStream">Локальный поток</param>
        /// <param name="originStream">Оригинальный поток</param>
        /// <param name="remoteStream">Удаленный поток</param>
        /// <returns>Результирующий поток</returns>
        Stream ResolveConflict(string filename, Stream localStream, Stream originStream, Stream remoteStream);

        /// <summary>
        /// Разрешение конфликтов (для xdm)
        /// </summary>
        /// <param name="mergeTreeNode"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        IMergeResultTreeNode ResolveConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent);

    }
}
