using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет плагин, реализующий страницы-формы.
    /// </summary>
    public interface IFormComponent : IFileComponent
    {
        /// <summary>
        /// Возвращает коллекцию описаний страниц-форм.
        /// </summary>
        /// <param name="component"><see cref="Component"/>, описывающий объект обработки.</param>
        IEnumerable<ComponentElementViewModelBase> GetFormViewModels(Component component);
    }
}
