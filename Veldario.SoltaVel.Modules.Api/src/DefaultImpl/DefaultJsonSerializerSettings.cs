/*
 * Json.NET settings whose only change from the defaults is the contract resolver injected by the
 * container.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultJsonSerializerSettings : JsonSerializerSettings
    {
        public DefaultJsonSerializerSettings(IContractResolver contractResolver)
        {
            ContractResolver = contractResolver;
        }
    }
}
