/*
 * Sets one option addressed by configuration type key and setting path.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IConfigurator
    {
        void SetOption(string configurationTypeKey, string settingPath, object value);
    }
}
