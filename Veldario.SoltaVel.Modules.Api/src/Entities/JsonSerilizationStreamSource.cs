/*
 * Serializes the held object to indented JSON and encodes it as UTF-8 each time GetStream is
 * called. Each call returns a new in-memory stream that the caller owns.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class JsonSerilizationStreamSource : IStreamSource
    {
        private readonly object item;

        public JsonSerilizationStreamSource(object item)
        {
            this.item = item;
        }

        public Stream GetStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item, Formatting.Indented)));
        }
    }
}
