/*
 * Wraps a config object given at construction. Update does nothing, so Config changes only through
 * its setter.
 */
namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    /// <summary>
    /// Возвращает инстанс конфига, заданный извне 
    /// </summary>
    public class StaticModuleConfigProvider<T> : IModuleConfigProvider<T>
        where T : class
    {
        public StaticModuleConfigProvider(T instance)
        {
            Config = instance;
        }

        public T Config { get; set; }

        public void Update()
        {
        }
    }
}
