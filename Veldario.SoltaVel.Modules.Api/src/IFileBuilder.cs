using Veldario.SoltaVel.Modules.Api.Entities;


namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Описывает контракт плагина, осуществляющего построение файлового репозитория <see cref="File"/>.
    /// </summary>
    public interface IFileBuilder : IFileRepositoryFileUpdateSubscriber//Для работы на мобильном устройстве
    {
        /// <summary>
        /// Создаёт репозиторий файла.
        /// </summary>
        /// <param name="repo">Экземпляр репозитория файла.</param>
        /// <param name="file">Экземпляр файла, который необходимо построить.</param>
        void CreateRepositoryByFile(IFileRepository repo, File file);

        /// <summary>
        /// Updates the repository inside a connection the caller has already opened.
        /// </summary>
        void UpdateRepositoryByFile(IFileRepository repo, File file, IFileRepositoryConnection connection);
    }

}
