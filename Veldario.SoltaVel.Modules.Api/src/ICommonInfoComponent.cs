using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Entities.Components;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет компонент SoltaVel ODR v6, описывающий некоторые свойтства документа.
    /// </summary>
    public interface ICommonInfoComponent : IFileComponent
    {
        /// <summary>
        /// Вовзращает свойства документа.
        /// </summary>
        /// <param name="component">Компонент, описывающий свойства целевого документа.</param>
        IEnumerable<ComponentElementViewModelBase> GetCommonInfoViewModels(Component component);
    }
}
