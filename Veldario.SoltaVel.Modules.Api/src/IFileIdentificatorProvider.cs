using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет контракт сервиса, генерирующего/регистрирующего идентификаторы файлов.
    /// </summary>
    public interface IFileIdentificatorProvider
    {
        /// <summary>
        /// Генерирует идентификатор файла для определённого пользователя
        /// </summary>
        /// <param name="userId">Identifier пользователя для которого генерируется идентификатор файла.</param>
        /// <param name="templateId">Идентификатор файла-шаблона.</param>
        /// <returns>Уникальный глобальный идентификатор генерируемого файла.</returns>
        string GetFileIdentificator(string userId, string templateId = "");

        /// <summary>
        /// Регистрирует новый файл, присваивая ему оригинальный идентификатор.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="userId"></param>
        /// <param name="templateId"></param>
        void AssignIdentificator(File file, string userId, string templateId = "");
    }

}
