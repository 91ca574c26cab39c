using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет коллекцию плагинов, предоставляющих функции для файла.
    /// </summary>
    public interface IFileComponentCollection : IEnumerable<IFileComponent>
    {
        /// <summary>
        /// Возвращает плагин по его уникальном идентификатору.
        /// </summary>
        /// <param name="componentId"></param>
        /// <returns></returns>
        IFileComponent GetComponent(string componentId);
    }
}
