/*
 * An entity with an ETag property marked with Json.NET's JsonIgnore attribute.
 */
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IEntityWithETag
    {
        [JsonIgnore]
        string ETag { get; set; }
    }
}
