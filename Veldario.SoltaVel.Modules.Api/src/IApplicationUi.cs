namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// N-ый расширяемый пользовательский интерфейс приложения.
    /// </summary>
    public interface IApplicationUi
    {
        /// <summary>
        /// Метод вызывается когда плагин загружается в приложение. 
        /// </summary>
        void Load();

        /// <summary>
        /// Метод вызывается когда плагин выгружается из приложения. 
        /// </summary>
        void Unload();

        /// <summary>
        /// Title under which this interface is shown.
        /// </summary>
        string UiTitle { get; }
    }

    /// <summary>
    /// Extension to the application UI, loaded and unloaded with its plugin.
    /// </summary>
    public interface IApplicationUiExtension
    {
        /// <summary>
        /// Метод вызывается когда плагин загружается в приложение. 
        /// </summary>
        void Load();

        /// <summary>
        /// Метод вызывается когда плагин выгружается из приложения. 
        /// </summary>
        void Unload();
    }
}
