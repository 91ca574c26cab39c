using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет контракт плагина, обрабатывающий компонент ROD ODI V6.
    /// </summary>
    public interface IFileComponent
    {
        /// <summary>
        /// Возвращает уникальный идентификатор плагина.
        /// </summary>
        string RecId { get; }

        /// <summary>
        /// Возвращает название плагина для отображения в пользовательском интерфейсе.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Создает описание компонента в элементе управления шаблонами <see cref="FileTemplateComponent"/> 
        /// </summary>
        /// <param name="recId">RecId</param>
        /// <returns><see cref="FileTemplateComponent"/> описывающий содержимое файла-шаблона</returns>
        FileTemplateComponent BuildFileTemplateComponent(string recId);

        /// <summary>
        /// Создает компонент 
        /// </summary>
        /// <param name="file">Файл</param>
        /// <param name="templateComponent">Шаблон создаваемого компонента</param>
        /// <returns><see cref="Component"/></returns>
        Component CreateComponentByTemplate(File file, FileTemplateComponent templateComponent);

        /// <summary>
        /// View model for editing this component inside a file template.
        /// </summary>
        IViewModel GetFileTemplateComponentViewModel(FileTemplateComponent component);
    }

}
