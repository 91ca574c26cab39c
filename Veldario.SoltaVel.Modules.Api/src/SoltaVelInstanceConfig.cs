using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Конфигурация точки запуска SoltaVel
    /// </summary>
    public class SoltaVelInstanceConfig
    {
        private string instanceId = Guid.NewGuid().ToString();

        /// <summary>
        /// ID точки запуска SoltaVel
        /// </summary>
        public string InstanceId
        {
            get { return instanceId; }
            set { instanceId = value; }
        }
    }
}
