using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет компонент ROD V6, содержащий описания файловых вложений.
    /// </summary>
    public interface IAttachmentComponent : IFileComponent
    {
        /// <summary>
        /// Возвращает описания файловых вложений.
        /// </summary>
        /// <param name="component"><see cref="Component"/> описывающий этот компонент.</param>
        IEnumerable<FileItemViewModelBase> GetAttachViewModels(Component component);
    }

}
