using Veldario.SoltaVel.Modules.Api.Entities.Components;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет плагин, работающий в фоновом режиме.
    /// </summary>
    public interface IBackgroundFileComponent : IFileComponent
    {
        /// <summary>
        /// Выполняет фоновые задания.
        /// </summary>
        /// <param name="component">Компонент, необходимый для текущего задания.</param>
        void PerformBackgroundTasks(Component component);

        /// <summary>
        /// Проверяет необходимость выполнения плагина
        /// </summary>
        /// <param name="component">Компонент, необходимый для текущего задания.</param>
        /// <returns><c>True</c> - необходимо выполнить пплагин</returns>
        bool NeedRunTask(Component component);
    }

}
