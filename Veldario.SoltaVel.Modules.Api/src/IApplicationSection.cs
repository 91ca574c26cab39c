using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет секцию UI
    /// </summary>
    public interface IApplicationSection
    {
        /// <summary>
        /// Порядок отображения
        /// </summary>
        double Order { get; }

        /// <summary>
        /// Заголовок
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Представление
        /// </summary>
        object ViewModel { get; }
    }

    /// <summary>
    /// Определяет коллекцию секций
    /// </summary>
    public interface IApplicationSectionCollection
    {
        /// <summary>
        /// Секции
        /// </summary>
        IList<IApplicationSection> Sections { get; }
    }
}
