namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Settings of the application.
    /// </summary>
    public interface IApplicationConfigProvider<T> : IConfigProviderBase<T> where T : class
    {
        T Load();

        void Save(T config);

        void Save();
    }
}
