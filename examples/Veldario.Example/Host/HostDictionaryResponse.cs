using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Modules;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for the caller's dictionary response (IDictionaryResponse): writes, as JSON, the entry of the
    /// repository whose id the query "id" names.
    /// </summary>
    public class HostDictionaryResponse<T> : IDictionaryResponse<T>
    {
        private readonly IDictionary<string, string> queries;
        private readonly IRepository<T> repository;

        public HostDictionaryResponse(IDictionary<string, string> queries, IRepository<T> repository)
        {
            this.queries = queries;
            this.repository = repository;
        }

        public void Contents(Stream stream)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(repository.Read(queries["id"])));
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
