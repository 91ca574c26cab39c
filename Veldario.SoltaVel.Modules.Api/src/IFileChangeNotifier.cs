namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет контракт сервиса, отсылающих подписчикам информацию о событиях, связанных с файлами.
    /// </summary>
    public interface IFileChangeNotifier
    {
        /// <summary>
        /// Публикует событи об обновлении файла.
        /// </summary>
        /// <param name="fileRepository"></param>
        /// <param name="fileId">Имя обновлённого файла.</param>
        void SendFileChangedNotifications(IFileRepository fileRepository, string fileId);
    }

}
