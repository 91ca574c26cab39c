/*
 * Holds a replaceable reference-type configuration object, refreshed through Update.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IConfigProviderBase<T>
        where T : class
    {
        T Config { get; set; }

        void Update();
    }
}
